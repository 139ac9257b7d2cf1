/*
 * Wraps a project template XML document loaded from bytes, patches its language pair, Guid, server
 * URL and organization path in place, and serializes it back to bytes. loadTemplate must run
 * first; every other member reads templateFile and fails while it is null. The lookups use First
 * and Attribute(...).Value, so a template lacking the expected elements or attributes throws
 * rather than being skipped.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.IO;

namespace DnGroupShareExportTool
{
    class GroupShareTemplate
    {
        XDocument templateFile;
        public string TemplateName { get; set; }
        public string TemplateDescription { get; set; }

        public void loadTemplate(byte[] data)
        {
            using(MemoryStream ms = new MemoryStream(data))
            {
                templateFile = XDocument.Load(ms);
            }
        }

        /// <summary>
        /// Saves the document into a memory stream and rewinds it before copying the whole stream
        /// into a byte array.
        /// </summary>
        public async Task<byte[]> getTemplateData()
        {
            byte[] data;
            using (var stream = new MemoryStream())
            {
                templateFile.Save(stream);
                data = new byte[stream.Length];
                stream.Position = 0;
                await stream.ReadAsync(data, 0, (int)stream.Length);                
            }
            return data;
        }

        public string getTemplateGuid()
        {
            // Element on the document finds the root only when it is named ProjectTemplate without
            // a namespace.
            XElement template = templateFile.Element("ProjectTemplate");
            return template.Attribute("Guid").Value;
        }

        public void setSourceLanguages(string sourceLanguageCode)
        {
            // Only the first LanguageDirection is changed, so the template carries a single source
            // and target pair.
            XElement language_elmt = templateFile.Descendants("LanguageDirection").First();
            language_elmt.Attribute("SourceLanguageCode").Value = sourceLanguageCode;
        }

        public void setTargetLanguage(string targetLanguageCode)
        {
            XElement language_elmt = templateFile.Descendants("LanguageDirection").First();
            language_elmt.Attribute("TargetLanguageCode").Value = targetLanguageCode;
        }

        /// <summary>
        /// Replaces the root Guid with a new random one, so the template's id differs from the one
        /// in the loaded data.
        /// </summary>
        public void generateGuidForTemplate()
        {
            Guid template_guid = Guid.NewGuid();
            XElement template = templateFile.Element("ProjectTemplate");
            template.Attribute("Guid").Value = template_guid.ToString();
        }

        public void setServerUrl(string url)
        {
            // Walks ProjectTemplate, SettingsBundles and two nested SettingsBundle elements to the
            // ProjectPlanningSettings group. It then sets the value of its ServerUri setting, and
            // First throws if either Id is absent.
            var template_settings = templateFile.Element("ProjectTemplate")
                .Element("SettingsBundles")
                .Element("SettingsBundle")
                .Element("SettingsBundle")
                .Elements("SettingsGroup")
                .Where((XElement group) => { return group.Attribute("Id").Value == "ProjectPlanningSettings"; })
                .First()
                .Elements("Setting")
                .Where((XElement setting) => { return setting.Attribute("Id").Value == "ServerUri"; })
                .First()
                .Value = url;
        }

        public void setOrganizationPath(string path)
        {
            // Same path as setServerUrl, but writes the OrganizationPath setting of the
            // ProjectPlanningSettings group.
            var template_settings = templateFile.Element("ProjectTemplate")
                .Element("SettingsBundles")
                .Element("SettingsBundle")
                .Element("SettingsBundle")
                .Elements("SettingsGroup")
                .Where((XElement group) => { return group.Attribute("Id").Value == "ProjectPlanningSettings"; })
                .First()
                .Elements("Setting")
                .Where((XElement setting) => { return setting.Attribute("Id").Value == "OrganizationPath"; })
                .First()
                .Value = path;            
        }
    }
}
