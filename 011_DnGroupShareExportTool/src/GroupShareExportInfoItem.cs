/*
 * One exported project entry, holding its ID, name, server address, target list and two flags.
 * Decode builds an entry from "id:t1,t2" text plus the parallel name, server and completion
 * values, and Encode writes the same text form back.
 */
using Pass.AddIn.Core;
using System;
using System.Linq;

namespace DnGroupShareExportTool
{
    class GroupShareExportInfoItem
    {
        public string ProjectID;
        public string ProjectName;
        public string ServerAddress;
        /// <summary>
        /// Null means no target list. Encode then writes only the ID.
        /// </summary>
        public string[] ExportedTargets;
        public bool ToBeDeleted;
        public bool IsCompleted;

        public GroupShareExportInfoItem(string project_id, string exp_targ, string prj_name, string srv_addr, bool is_completed)
        {
            ProjectID = project_id;
            ProjectName = prj_name;
            ServerAddress = srv_addr;
            if (exp_targ == null)
            {
                ExportedTargets = null;
            }
            else
            {
                // Splits on commas, so "de,fr" gives two entries and an empty string gives one
                // empty entry.
                ExportedTargets = exp_targ.Split(new Char[] { ',' });
            }
            ToBeDeleted = false;
            IsCompleted = is_completed;
        }

        public static GroupShareExportInfoItem Decode(string data, string prj_name, string srv_addr, bool completed)
        {
            String[] pIDtarg = data.Split(new Char[] { ':' });
            // "p1:de,fr" splits into two parts. Any other shape, such as a bare "p1" or text with
            // two colons, keeps only the first part and drops the name, server and completed flag.
            if (pIDtarg.Length == 2)
            {
                return new GroupShareExportInfoItem(pIDtarg[0], pIDtarg[1], prj_name, srv_addr, completed);
            }
            else
            {
                return new GroupShareExportInfoItem(pIDtarg[0],null,"","",false);
            }
        }

        public string Encode()
        {
            String str = ProjectID;
            if (ExportedTargets != null)
            {
                str += ":";
                // For an item with targets, this produces the same text Decode reads, for example
                // "p1:de,fr".
                str += String.Join(",", ExportedTargets);
            }
            return str;
        }

    }
}
