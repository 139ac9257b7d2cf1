/*
 * Wraps an in-memory XmlDocument holding an XLIFF 1.2 file. Load must run before any other method:
 * it reads the file and caches the first file element and that element's first header and body,
 * which the other methods read, and it maps the prefix "pass" to the XLIFF namespace for XPath
 * queries. Read methods return ids, source text, target state and language codes. Write methods
 * set the target-language attribute, fill or create target elements and mark them "translated",
 * and build detached group and trans-unit elements in the same namespace. Changes exist only in
 * memory until Save writes the document.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace DnMetroXliffParser
{
    public class XliffParser
    {
        private readonly string _filename;
        /// <summary>
        /// Namespace URI given to every element this class creates and bound to the "pass" prefix
        /// for XPath.
        /// </summary>
        private readonly string _nsDef;
        private XmlDocument _document;
        /// <summary>
        /// The three cached nodes stay null until Load succeeds; calling other methods earlier
        /// throws a NullReferenceException.
        /// </summary>
        private XmlElement _fileNode;
        private XmlElement _headerNode;
        private XmlElement _bodyNode;
        private XmlNamespaceManager _nsManager;

        #region Constructor

        public XliffParser(string fileName)
        {
            _filename = fileName;
            _nsDef = "urn:oasis:names:tc:xliff:document:1.2";
        }

        #endregion

        #region Methods

        public void Load()
        {
            // Checked before parsing, so a missing path gives a readable message instead of a
            // file-system exception.
            if (!File.Exists(_filename))
                throw new Exception("Could not find XLIFF File: " + _filename);

            try
            {
                _document = new XmlDocument();
                _document.Load(_filename);

                // GetElementsByTagName matches by name anywhere in the document, and indexing an
                // empty list gives null, which turns a missing element into the null check below.
                _fileNode = _document.GetElementsByTagName("file")[0] as XmlElement;
                if (_fileNode == null)
                {
                    throw new Exception(string.Format(Strings.ErrMissingReqElement, "file"));
                }

                // Header and body are looked up only under the first file element, so in a file
                // with several file elements the later ones are ignored.
                _headerNode = _fileNode.GetElementsByTagName("header")[0] as XmlElement;
                if (_headerNode == null)
                {
                    throw new Exception(string.Format(Strings.ErrMissingReqElement, "header"));
                }

                _bodyNode = _fileNode.GetElementsByTagName("body")[0] as XmlElement;
                if (_bodyNode == null)
                {
                    throw new Exception(string.Format(Strings.ErrMissingReqElement, "body"));
                }

                _nsManager = new XmlNamespaceManager(_document.NameTable);
                // Lets XPath match XLIFF-namespace elements by the "pass" prefix, since unprefixed
                // names in XPath match only elements without a namespace.
                _nsManager.AddNamespace("pass", _nsDef);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns 0 only when the first tool element under file has both tool-id and tool-company,
        /// and both equal the literal values below exactly, with case counting; in every other
        /// case, including a missing tool element, it returns -1.
        /// </summary>
        public long CheckFile()
        {
            var toolElement = _fileNode.GetElementsByTagName("tool")[0] as XmlElement;
            if (toolElement != null && toolElement.HasAttribute("tool-id") && toolElement.HasAttribute("tool-company"))
            {
                var toolId = toolElement.Attributes["tool-id"].Value;
                var toolCompany = toolElement.Attributes["tool-company"].Value;
                if (toolId != null && toolId.Equals("MAT") && toolCompany != null && toolCompany.Equals("Microsoft"))
                {
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Throws when the file element lacks the attribute; an attribute that is present but empty
        /// comes back as an empty string, which the callers reject.
        /// </summary>
        private string GetLanguageAttrValue(string attrName)
        {
            if (!_fileNode.HasAttribute(attrName))
            {
                throw new Exception(string.Format("File does not contain {0} attribute", attrName));
            }
            return _fileNode.Attributes[attrName].Value;
        }

        /// <summary>
        /// Reads source-language, converts the code to a culture through the framework helper and
        /// returns that culture's LCID; an absent or empty attribute throws.
        /// </summary>
        public void GetSourceLanguage(out int langId)
        {
            try
            {
                var sourceLangCode = GetLanguageAttrValue("source-language");
                if (String.IsNullOrEmpty(sourceLangCode))
                {
                    throw new Exception("Empty or null source language value");
                }
                var culture = Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(sourceLangCode);
                langId = culture.LCID;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same conversion as GetSourceLanguage, applied to the target-language attribute.
        /// </summary>
        public void GetTargetLanguage(out int langId)
        {
            try
            {
                var targetLangCode = GetLanguageAttrValue("target-language");
                if (String.IsNullOrEmpty(targetLangCode))
                {
                    throw new Exception("Empty or null target language value");
                }
                var culture = Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(targetLangCode);
                langId = culture.LCID;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void SetTargetLanguage(int langId)
        {
            // Converts the LCID back to a culture name through the host tools and overwrites
            // target-language with it, or adds the attribute when it is missing.
            string newTargetIsoCode = Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.AppTools,langId, null).Name;
            _fileNode.SetAttribute("target-language", newTargetIsoCode);
        }

        /// <summary>
        /// Finds trans-unit elements at any depth under body, so units nested inside group elements
        /// are included.
        /// </summary>
        public XmlNodeList GetTranslatableUnitsList()
        {
            return _bodyNode.GetElementsByTagName("trans-unit");
        }

        /// <summary>
        /// A null element raises ArgumentException and a missing id attribute throws; an id that is
        /// present but empty is returned as an empty string.
        /// </summary>
        public string GetIdAttrValue(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentException("GetIdAttrValue: Element node is null");
            }
            if (!element.HasAttribute("id"))
            {
                throw new Exception("GetIdAttrValue: Element does not have Id attribute");
            }
            return element.Attributes["id"].Value;
        }

        public XmlElement GetResource(string resId)
        {
            // Matches group elements in the XLIFF namespace at any depth; the first one whose id
            // equals resId is returned, and null comes back when none matches.
            foreach (XmlNode group in _document.SelectNodes("descendant::*/pass:group", _nsManager))
            {
                var groupElement = group as XmlElement;
                if (groupElement != null && groupElement.HasAttribute("id") && groupElement.GetAttribute("id") == resId)
                {
                    return groupElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every child node of the resource, not only trans-unit elements.
        /// </summary>
        public XmlNodeList GetTUListFromResource(XmlElement resNode)
        {
            if (resNode == null)
            {
                throw new ArgumentException("GetTUListFromResource: Resource node is null");
            }
            return resNode.ChildNodes;
        }

        /// <summary>
        /// Searches trans-unit descendants and returns the first whose id equals tuId exactly;
        /// units with a missing or empty id never match, and null comes back when nothing matches.
        /// </summary>
        public XmlNode GetTUFromResource(XmlElement resNode, string tuId)
        {
            if (resNode == null)
            {
                throw new ArgumentException("GetTUFromResource: Resource node is null");
            }

            foreach (XmlNode node in resNode.GetElementsByTagName("trans-unit"))
            {
                var attr = node.Attributes["id"];
                if (attr != null && !string.IsNullOrEmpty(attr.Value) && attr.Value.Equals(tuId))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the first source descendant's InnerText, so inline markup inside source is reduced
        /// to its text; null when the unit has no source.
        /// </summary>
        public string GetSourceText(XmlElement tuElement)
        {
            var sourceElements = tuElement.GetElementsByTagName("source");
            if (sourceElements.Count == 0)
            {
                return null;
            }
            return sourceElements[0].InnerText;
        }

        /// <summary>
        /// Reads the state attribute of the first target only; null when there is no target or that
        /// target has no state.
        /// </summary>
        public string GetTargetState(XmlElement tuElement)
        {
            var targetElements = tuElement.GetElementsByTagName("target");
            if (targetElements == null || targetElements.Count == 0)
            {
                return null;
            }

            var stateAttribute = (targetElements[0] as XmlElement).Attributes["state"];
            if (stateAttribute == null)
            {
                return null;
            }
            return stateAttribute.Value;
        }

        /// <summary>
        /// Only the text argument reaches the document; the unit's first target receives it.
        /// </summary>
        public void SetTargetText(XmlElement tuElement, string text, int prjTargLang)
        {
            HandleTransUnitTarget(tuElement, text);
        }
        /// <summary>
        /// Reuses the first alt-trans of the unit or appends a new one, then updates the first
        /// target inside it whose lang equals targIsoCode, or appends a new target with that lang
        /// and text.
        /// </summary>
        void HandleTransUnitAltTrans(XmlElement tuElement, string text, string targIsoCode)
        {
            // Check if the translation unit has an alt-trans tag.
            XmlElement alttransEl;
            var altTransElements = tuElement.GetElementsByTagName("alt-trans");
            if (altTransElements.Count == 0)
            {
                alttransEl = _document.CreateElement("alt-trans", _nsDef);
                tuElement.AppendChild(alttransEl);
            }
            else
            {
                alttransEl = altTransElements[0] as XmlElement;
            }

            var altTargetElements = from XmlElement target in alttransEl.GetElementsByTagName("target")
                                    where target.HasAttribute("lang") && target.GetAttribute("lang") == targIsoCode
                                    select target;

            var altTargetElement = altTargetElements.FirstOrDefault();

            if (altTargetElement == null)
            {
                XmlElement alttargetEl = _document.CreateElement("target", _nsDef);
                alttargetEl.InnerText = text;
                alttargetEl.SetAttribute("lang", targIsoCode);
                alttransEl.AppendChild(alttargetEl);
            }
            else
            {
                altTargetElement.InnerText = text;
            }
        }

        /// <summary>
        /// When the unit has no target, a new one is appended with the text and no state attribute.
        /// Otherwise the first target's text is replaced and its state set to "translated",
        /// whatever it was before.
        /// </summary>
        private void HandleTransUnitTarget(XmlElement tuElement, string text)
        {
            var targetElements = tuElement.GetElementsByTagName("target");
            if (targetElements.Count == 0)
            {
                XmlElement targetEl = _document.CreateElement("target", _nsDef);
                targetEl.InnerText = text;
                tuElement.AppendChild(targetEl);
            }
            else
            {
                var targNode = targetElements[0] as XmlElement;
                targNode.InnerText = text;

                // Change Target state to translated
                XmlAttribute stateAttr = targNode.GetAttributeNode("state");
                if (stateAttr != null)
                {
                    stateAttr.Value = "translated";
                }
                else
                {
                    targNode.SetAttribute("state", "translated");
                }
            }
        }


        /// <summary>
        /// Looks up the ISO country code cached by AddInComponent at initialization; an id unknown
        /// to the host gives null.
        /// </summary>
        private static string GetIsoCode(int prjLangId)
        {
            var langLocales = AddInComponent.AllLanguageLocales;
            return langLocales.ContainsKey(prjLangId) ? langLocales[prjLangId] : null;
        }
        
        /// <summary>
        /// True only when the first target's state is exactly "translated", with case counting.
        /// targetElement is set to that first target even when the result is false and is null only
        /// when the unit has no target.
        /// </summary>
        public bool IsTUTranslated(XmlElement tuElement, out XmlElement targetElement)
        {
            var targetElements = tuElement.GetElementsByTagName("target");
            if (targetElements == null || targetElements.Count == 0)
            {
                targetElement = null;
                return false;
            }
            targetElement = targetElements[0] as XmlElement;
            var stateAttr = targetElement.Attributes["state"];
            if (stateAttr == null || string.IsNullOrEmpty(stateAttr.Value))
            {
                return false;
            }
            if (stateAttr.Value.Equals("translated"))
            {
                return true;
            }

            return false;
        }

        public void Save()
        {
            // Overwrites the file that was loaded.
            _document.Save(_filename);
        }

        /// <summary>
        /// Writes to the given path and leaves the loaded file untouched.
        /// </summary>
        public void Save(string fileName)
        {
            _document.Save(fileName);
        }
        
        /// <summary>
        /// The new group is not attached to the document; the caller has to insert it.
        /// </summary>
        public XmlElement CreateResource(string resId)
        {
            XmlElement el = _document.CreateElement("group", _nsDef);
            el.SetAttribute("id", resId);
            return el;
        }

        /// <summary>
        /// Builds a detached unit marked translate="yes" whose target already carries state
        /// "translated"; the caller has to append it.
        /// </summary>
        public XmlElement CreateTransUnit(string id, string source, string target)
        {
            XmlElement transUnitEl = _document.CreateElement("trans-unit", _nsDef);
            transUnitEl.SetAttribute("id", id);
            transUnitEl.SetAttribute("translate", "yes");

            XmlElement sourceEl = _document.CreateElement("source", _nsDef);
            sourceEl.InnerText = source;

            transUnitEl.AppendChild(sourceEl);

            XmlElement targetEl = _document.CreateElement("target", _nsDef);
            targetEl.SetAttribute("state", "translated");
            targetEl.InnerText = target;

            transUnitEl.AppendChild(targetEl);
            return transUnitEl;
        }
    }

    #endregion
}
