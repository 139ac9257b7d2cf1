/*
 * Holds the settings of one export job, parsed from a newline-separated list of key=value lines.
 * The longer constructor also keeps the file list and language info. Recognised keys overwrite
 * their field, except ref_file, whose values accumulate. Unrecognised keys are ignored.
 */
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DnGroupShareExportTool
{
    public class GroupShareExportAutomation
    {
        public String ServerUrl;
        public String User;
        public String Password;
        public String ProjectName;
        public String Organization;
        public String OrganizationId;
        public String Template;
        public String TemplateId;
        public String Description;
        /// <summary>
        /// Null means no due date. It stays null when due_date is absent or empty.
        /// </summary>
        public DateTime? DueDate;
        public int VerifyTimeout;
        public String TempFolder;
        public int FilteredStrings;
        public String BearerId;

        public List<CPAIExportTargetFile> FileList;
        /// <summary>
        /// Created here so that each ref_file line can append to it; several ref_file lines give
        /// several entries.
        /// </summary>
        public List<String> ReferenceFiles = new List<String>();
        public GroupShareExportedFilesInfo FilesInfo;

        /// <summary>
        /// Leaves FileList and FilesInfo null.
        /// </summary>
        public GroupShareExportAutomation(String data)
        {
            init_data(data);
        }

        public GroupShareExportAutomation(List<CPAIExportTargetFile> files, GroupShareExportedFilesInfo info, String data)
        {
            FileList = files;
            FilesInfo = info;
            DueDate = null;
            init_data(data);
        }

        private void init_data(String data)
        {
            // An empty string leaves every field at its default.
            if (data == "")
            {
                return;
            }
            String[] lines = data.Split('\n');
            foreach (String s in lines)
            {
                // Every line must contain '=', including any empty line after a trailing newline.
                // Otherwise IndexOf returns -1 and Substring(0, -1) throws. Only the first '='
                // splits the line: "a=b=c" gives key "a" and value "b=c".
                int pos = s.IndexOf('=');
                String key = s.Substring(0, pos);
                String value = s.Substring(pos + 1);
                switch (key)
                {
                    case "server":
                        this.ServerUrl = value;
                        break;

                    case "user":
                        this.User = value;
                        break;

                    case "password":
                        this.Password = value;
                        break;

                    case "project_name":
                        this.ProjectName = value;
                        break;

                    case "organization":
                        this.Organization = value;
                        break;

                    case "template":
                        this.Template = value;
                        break;

                    case "description":
                        this.Description = value;
                        break;

                    case "due_date":
                        if (!value.Equals(""))
                        {
                            // The value must match "yyyy-MM-dd HH:mm:ss" exactly, with a 24-hour
                            // clock and invariant culture. Otherwise ParseExact throws
                            // FormatException, which is not caught here.
                            this.DueDate = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                        break;

                    case "ref_file":
                        this.ReferenceFiles.Add(value);
                        break;


                    case "verify_timeout":
                        // int.Parse throws on non-numeric text, and the exception propagates to
                        // the constructor's caller.
                        this.VerifyTimeout = int.Parse(value);
                        break;

                    case "temp_folder":
                        this.TempFolder = value;
                        break;

                    case "filtered_strings":
                        this.FilteredStrings = int.Parse(value);
                        break;
                }
            }
        }

    }
}
