/*
 * Reads one .paiconfig XML file into a list of component definitions. The constructor requires an
 * existing file and finds the top-level addin element, matched without regard to case. It adds
 * that element as the first definition, then looks for one child per known tag in the order of
 * MarkupMapping.ComponentTags. Each element must carry a class attribute; assembly, isolate,
 * enabled and multiVer are optional. AddInPath is the folder holding the file, and relative
 * assembly names are later resolved against it.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Reads infos about Add-In from paiconfig xml file.
    /// </summary>
    internal class ConfigFileInfo
    {
        XmlDocument _dom;
        List<ComponentDefinition> _components = new List<ComponentDefinition>();
        string _addInPath;

        public List<ComponentDefinition> Components
        {
            get { return (_components); }
        }

        public string AddInPath
        {
            get { return (_addInPath); }
        }

        public bool IsMultiVer { get; private set; }

        public ConfigFileInfo(string file)
        {
            if (file == null)
            {
                throw new ArgumentException();
            }

            if (File.Exists(file) == false)
            {
                throw new FileNotFoundException(file);
            }

            _addInPath = Path.GetDirectoryName(file);

            _dom = new XmlDocument();
            // With no XmlResolver, external DTDs or entities referenced by the file are not
            // fetched during loading.
            _dom.XmlResolver = null;
            _dom.Load(file);

            XmlNode addinNode = null;

            // check for missing addin element
            foreach (XmlNode node in _dom.ChildNodes)
            {
                // Only top-level nodes are checked, by comparing the lowercased name with "addin".
                if (node.Name.ToLower() == MarkupMapping.AddInComponent)
                {
                    addinNode = node;
                    break;
                }
            }

            if (addinNode == null)
            {
                throw new Exception("Invalid Add-In configuration in " + file);
            }

            // The add-in element is processed first, so it is always Components[0].
            this.ProcessComponentNode(addinNode);

            // search the rest of the tags
            foreach (string tag in MarkupMapping.ComponentTags)
            {
                // Only the first child with a given tag is used; later duplicates and unknown
                // child elements are ignored.
                XmlNode node = null;

                foreach (XmlNode child in addinNode.ChildNodes)
                {
                    if (child.Name.ToLower() == tag)
                    {
                        node = child;
                        break;
                    }
                }

                if (node != null)
                {
                    this.ProcessComponentNode(node);
                }
            }

            if (_components.Count == 0)
            {
                throw new InvalidConfigFileException(String.Format("Config File '{0}' does not contain any Component definitions.", file));
            }
        }

        void ProcessComponentNode(XmlNode node)
        {
            string nodeName = node.Name.ToLower();

            string className = node.Attributes["class"] == null ? null : node.Attributes["class"].Value;
            string assembly = node.Attributes["assembly"] == null ? null : node.Attributes["assembly"].Value;
            string isolateValue = node.Attributes["isolate"] == null ? null : node.Attributes["isolate"].Value;
            string enabledValue = node.Attributes["enabled"] == null ? null : node.Attributes["enabled"].Value;
            // Attribute names are matched exactly, so multiVer must use this capitalization.
            string multiVerVal = node.Attributes["multiVer"]?.Value;

            // isolate is false unless the value is "true" in any case. enabled is true when the
            // attribute is absent and false for any other value, so enabled="no" disables the
            // add-in.
            bool isolate = isolateValue != null && isolateValue.ToLower() == "true";
            bool enabled = enabledValue == null || enabledValue.ToLower() == "true";

            if (className == null)
            {
                throw new InvalidConfigFileException("Classname required.");
            }

            ComponentDefinition definition = null;

            // Only the add-in element sets IsMultiVer and receives the isolate and enabled flags;
            // child elements ignore those attributes.
            if (nodeName == MarkupMapping.AddInComponent)
            {
                // check whether add-in component should be multi-versioned
                this.IsMultiVer = multiVerVal != null && multiVerVal.ToLower() == "true";

                // add addin tag component
                definition = new AddInComponentDefinition(node.Name, className, assembly, isolate, enabled);
            }
            else
            {
                // add new definition tag
                definition = new ComponentDefinition(node.Name, className, assembly);
            }

            // Definitions keep the element name in its original case.
            _components.Add(definition);
        }

        /// <summary>
        /// Matches the stored element name with case taken into account; returns null when nothing
        /// matches.
        /// </summary>
        public ComponentDefinition GetDefinition(string name)
        {
            foreach (ComponentDefinition def in _components)
            {
                if (def.Name == name)
                {
                    return (def);
                }
            }

            return (null);
        }
    }

    /// <summary>
    /// exception that gets thrown when config file is not a valid PAI configuration
    /// </summary>
    public class InvalidConfigFileException : Exception
    {
        public InvalidConfigFileException(string message)
            : base(message)
        {
        }
    }
}
