/*
 * Keeps the list of server-side projects exported from one host project. The list is stored as
 * four project properties that run parallel by index. IDs with their targets are separated by
 * ":||", names and server addresses by tabs, and completion flags are one character per item. The
 * constructor rebuilds Items from these properties. addExported flags earlier items that overlap
 * the new export, appends it and writes all four properties back, dropping flagged items.
 * UpdateRemovedItems writes the current list back, so any items flagged ToBeDeleted since loading
 * are removed.
 */
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DnGroupShareExportTool
{
    class GroupShareExportInfo
    {
        private CPAIProject project;

        public List<GroupShareExportInfoItem> Items = new List<GroupShareExportInfoItem>();

        public GroupShareExportInfo(CPAIProject prj)
        {
            project = prj;
            // When the ID property is missing, Items stays empty and the other properties are not
            // read.
            load_from_project();
        }

        private void load_from_project()
        {
            String data = project.GetProperty("GARLETOR_GroupShareProject_ID") as String;
            if (data == null)
            {
                return;
            }

            String[] sep = new String[1];
            sep[0] = ":||";

            // Empty entries are removed only from the ID list. For example, IDs "p1:de:||p2:fr"
            // with names "One\tTwo" give item p1 named One and item p2 named Two.
            String[] datasplit = data.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            String prj_names = project.GetProperty("GARLETOR_GroupShareProject_NAME") as String;
            if (prj_names == null)
            {
                prj_names = "";
            }
            // Empty entries are kept here so names stay aligned by index with the IDs even when a
            // name is blank.
            String[] prj_split = prj_names.Split(new Char[] { '\t' });

            String srv_addrs = project.GetProperty("GARLETOR_GroupShareProject_SERVER") as string;
            String[] srv_split = null;
            // Left null when the property is missing or empty, which gives every item an empty
            // server address.
            if (srv_addrs != null && srv_addrs != "")
                srv_split = srv_addrs.Split(new Char[] { '\t' });

            String completed = project.GetProperty("GARLETOR_GroupShareProject_COMPLETED") as string;
            if (completed == null)
            {
                completed = "";
            }


            for (int ipid = 0; ipid < datasplit.Count(); ipid++)
            {
                String prj_nam = "";
                String srv_add = "";
                if (ipid < prj_split.Count())
                    prj_nam = prj_split[ipid];

                if (srv_split != null && ipid < srv_split.Count())
                    srv_add = srv_split[ipid];

                // Flag i is the i-th character. For example, completed "10" marks item 0 complete
                // and item 1 not. Any item past the string's length counts as not completed.
                bool iscompleted = ipid < completed.Length ? (completed[ipid] == '1') : false;

                GroupShareExportInfoItem itm = GroupShareExportInfoItem.Decode(datasplit[ipid], prj_nam, srv_add, iscompleted);
                Items.Add(itm);
            }
        }


        private void save_to_project()
        {
            String new_data = "";
            String new_prjs = "";
            String new_srvs = "";
            String new_completed = "";

            foreach (GroupShareExportInfoItem itm in Items)
            {
                if (itm.ToBeDeleted == false)
                {
                    // Separators go only between kept items. The completed string needs none
                    // because each flag is exactly one character.
                    if (new_data.Length > 0)
                    {
                        new_data += ":||";
                        new_prjs += "\t";
                        new_srvs += "\t";
                    }
                    new_data += itm.Encode();
                    new_prjs += itm.ProjectName;
                    new_srvs += itm.ServerAddress;
                    new_completed += itm.IsCompleted ? "1" : "0";
                }
            }
            // All four properties are rewritten together so their entries stay aligned by index.
            project.SetProperty("GARLETOR_GroupShareProject_ID", new_data);
            project.SetProperty("GARLETOR_GroupShareProject_NAME", new_prjs);
            project.SetProperty("GARLETOR_GroupShareProject_SERVER", new_srvs);
            project.SetProperty("GARLETOR_GroupShareProject_COMPLETED", new_completed);
        }


        public void addExported(String exportedProjectId, String prj_name, String server_addr)
        {
            // The comma-separated target list of the new export comes from this property; a
            // non-string value gives null.
            object prop = project.GetProperty("ExportedTargetsIDs");
            String exportedStr = prop as String;

            prj_name = prj_name.Replace('\t', ' ');  // the main app will use tab as separator, better remove it...

            GroupShareExportInfoItem newitm = new GroupShareExportInfoItem(exportedProjectId, exportedStr, prj_name, server_addr, false);

            foreach (String trg in newitm.ExportedTargets)
            {
                foreach (GroupShareExportInfoItem itm in Items)
                {
                    // An earlier item is flagged if it shares any target with the new export or
                    // has no target list at all. For example, an existing item with targets de,fr
                    // is flagged when the new export covers fr.
                    if (itm.ExportedTargets == null || itm.ExportedTargets.Contains(trg))
                    {
                        itm.ToBeDeleted = true;
                    }
                }
            }
            // Added after the marking loop, so the new item cannot flag itself.
            Items.Add(newitm);
            save_to_project();
        }

        public void UpdateRemovedItems()
        {
            save_to_project();
        }
    }
}
