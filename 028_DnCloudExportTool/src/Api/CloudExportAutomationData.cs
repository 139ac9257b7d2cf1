/*
 * Parses the automation settings text, which is newline-separated key=value lines, into public
 * fields that CloudExportAutomation reads. Unknown keys are ignored. ref_file may repeat and each
 * value is appended, while any other repeated key keeps its last value.
 */
using System;
using System.Collections.Generic;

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
        public int FilteredStrings = 0;

        public CloudExportAutomationData(string data)
        {
            // An empty string leaves the defaults: null strings, an empty reference list, the
            // default DueDate and zero filtered strings.
            if (data == "")
            {
                return;
            }
            foreach (var item in data.Split('\n'))
            {
                // The key ends at the first '=', so a value may itself contain '='. For
                // "description=a=b" the key is description and the value is a=b. A line with no
                // '=' gives -1 here and Substring throws.
                int sepIndex = item.IndexOf('=');
                var key = item.Substring(0, sepIndex);
                var value = item.Substring(sepIndex + 1);
                switch (key)
                {
                    case "account":
                        Account = value;
                        break;
                    case "project_name":
                        ProjectName = value;
                        break;
                    case "location":
                        Location = value;
                        break;
                    case "template":
                        Template = value;
                        break;
                    case "description":
                        Description = value;
                        break;
                    case "due_date":
                        // An empty due_date keeps DueDate at its default value rather than failing
                        // to parse.
                        if (!value.Equals(""))
                        {
                            // The exact format is four-digit year, month, day, a space, then
                            // 24-hour time with seconds, read with the invariant culture. The
                            // result has unspecified kind, which CreateProject later converts with
                            // ToUniversalTime.
                            DueDate = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss",
                                      System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        }
                        break;
                    case "ref_file":
                        ReferenceFiles.Add(value);
                        break;
                    case "temp_folder":
                        TempFolder = value;
                        break;
                    case "filtered_strings":
                        FilteredStrings = int.Parse(value);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
