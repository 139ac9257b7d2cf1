/*
 * Parses automation settings from newline-separated key=value lines into public fields read by the
 * export.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DnCloudExportTool.Api
{
    public class CloudExportAutomationData
    {
        public string Account;
        public string ProjectName;
        public string Location;
        public string Template;
        public string Description;
        public DateTime DueDate;
        public List<string> ReferenceFiles = new List<string>();
        public string TempFolder;
        public int FilteredStrings;

        public CloudExportAutomationData(string data)
        {
            // An empty string leaves every field at its default, including an empty ReferenceFiles
            // list.
            if (data == "")
            {
                return;
            }

            string[] parameters = data.Split('\n');
            foreach (var parameter in parameters)
            {
                // Splits on the first '=' only, so a value may itself contain '='; lines without
                // one and unknown keys are ignored.
                int pos = parameter.IndexOf('=');
                if (pos < 0)
                {
                    continue;
                }
                string key = parameter.Substring(0, pos);
                string value = parameter.Substring(pos + 1);

                if (key == "account")
                {
                    Account = value;
                }
                else if (key == "project_name")
                {
                    ProjectName = value;
                }
                else if (key == "location")
                {
                    Location = value;
                }
                else if (key == "template")
                {
                    Template = value;
                }
                else if (key == "description")
                {
                    Description = value;
                }
                else if (key == "due_date")
                {
                    // An empty due_date keeps DueDate at its default; any other text must be in
                    // the exact form year-month-day hours:minutes:seconds, or ParseExact throws
                    // FormatException.
                    if (!value.Equals(""))
                    {
                        DueDate = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    }
                }
                else if (key == "ref_file")
                {
                    // Repeated ref_file lines accumulate: "ref_file=a.txt" then "ref_file=b.txt"
                    // give two entries, while every other key keeps its last value.
                    ReferenceFiles.Add(value);
                }
                else if (key == "temp_folder")
                {
                    TempFolder = value;
                }
                else if (key == "filtered_strings")
                {
                    // int.Parse throws on non-numeric text, which ends the whole constructor.
                    FilteredStrings = int.Parse(value);
                }
            }
        }
    }
}
