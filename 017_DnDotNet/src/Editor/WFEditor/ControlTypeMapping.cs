/*
 * Maps control types to replacement types using a per-project text file of semicolon-separated
 * pairs. The constructor loads the file once into a dictionary keyed by lowercased
 * assembly-qualified type name. MapType looks each type up there and resolves the target name
 * through DotNetHelper, treating the value "panel" as the special Panel type. Types without an
 * entry come back unchanged.
 */
using DotNetCoreSupport.Common;
using Pass.AddIn.Core;
using ReflectionHelper;
using System.Collections.Generic;
using System.IO;

namespace DnDotNet.Editor.WFEditor
{
    class ControlTypeMapping
    {
        private Dictionary<string, string> _ControlTypeMapping;

        public ControlTypeMapping(CPAIProject project)
        {
            this._ControlTypeMapping = new Dictionary<string, string>();
            // Exceptions while loading are swallowed, so the map may end up empty or only partly
            // filled.
            this.LoadMappingFile(project);
        }

        private void LoadMappingFile(CPAIProject project)
        {
            if (project == null)
                return;

            try
            {
                // The path is the project directory plus project name plus ".mapping", so
                // ProjectDir "C:\Proj" and name "App" give "C:\Proj\App.mapping".
                string mappingFile = (project.GetProperty(ProjectProperties.ProjectDir) as string) + "\\" + project.GetProperty(ProjectProperties.ProjectName) + ".mapping";

                if (!File.Exists(mappingFile))
                {
                    return;
                }

                StreamReader sr = new StreamReader(mappingFile);
                string line = sr.ReadLine();
                while (line != null)
                {
                    string[] words = line.Split(new char[] { ';' });
                    // Only lines splitting into exactly two non-blank fields count, so "a;b;c" or
                    // "a;" are skipped.
                    if (words.Length == 2)
                        if (!string.IsNullOrWhiteSpace(words[0]) && !string.IsNullOrWhiteSpace(words[1]))
                        {
                            // Keys are lowercased to match the lowercased lookup in MapType; a
                            // repeated key keeps the last line's target.
                            string key = words[0].Trim().ToLower();
                            if (_ControlTypeMapping == null) {
                                _ControlTypeMapping = new Dictionary<string, string>();
                            }
                            _ControlTypeMapping[key] = words[1].Trim();
                        }
                    line = sr.ReadLine();
                }
                sr.Close();
            }
            catch
            {
            }
        }

        public IDotNetType MapType(IDotNetType originalType)
        {
            try
            {
                if (_ControlTypeMapping != null)
                {
                    string orignalTypeQualifiedName = originalType.GetAssemblyQualifiedName().ToLower();
                    if (_ControlTypeMapping.ContainsKey(orignalTypeQualifiedName))
                    {
                        string targetTypeQualifiedName = _ControlTypeMapping[orignalTypeQualifiedName];
                        // special handling for the generic panel
                        if (targetTypeQualifiedName.ToLower().Equals("panel"))
                        {
                            return DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.Panel);
                        }
                        else
                        {
                            return DotNetHelper.GetDotNetType(targetTypeQualifiedName);
                        }
                    }
                }
            }
            catch
            {
                // Any exception during lookup or resolution yields the Panel type instead of the
                // original.
                return DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.Panel);
            }
            return originalType;
        }
    }
}
