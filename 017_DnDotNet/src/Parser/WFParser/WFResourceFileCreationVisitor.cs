/*
 * Writes each WFControl's remaining properties into a resource writer. Keys are built from the
 * control's ResName, a dot, and the property ID. VisitWFControl sets the current control prefix
 * and then dispatches every simple, translatable and complex property through Accept, so property
 * visits rely on that prefix having been set first. Complex properties are folded before being
 * written, and unlinked strings are written under their bare IDs.
 */
using System;
using System.Linq;
using DnDotNet.WFControlModel;
using ResourceReaderWriter;

namespace DnDotNet.Parser.WFParser
{
    /// <summary>
    /// A visitor for storing WF control attributes in a <see cref="IResourceWriter"/>.
    /// </summary>
    public class WFResourceFileCreationVisitor : ICMVisitor
    {
        #region Constructors

        public WFResourceFileCreationVisitor(global::ReflectionHelper.IBaseResourceWriter writer)
        {
            _Writer = writer;
            // The resx check is made once here and used to skip image list controls that have no
            // object.
            _IsResxWriter = (writer is ResXWriter);
        }
        #endregion

        #region Methods (Main Work)
        public void VisitWFControl(WFControl wfc)
        {
            // Returning here leaves _ControlID holding the previous control's prefix.
            if (_IsResxWriter && (wfc.Obj == null) && wfc.Type.StartsWith("System.Windows.Forms.ImageList"))
            {
                // Imagelists doesn't have an Obj property
                return; 
            }
            // For example, ResName "button1" and property ID "Text" give the key "button1.Text".
            _ControlID = wfc.ResName + ".";

            foreach (WFSimpleProperty sp in wfc.SimpleProperties)
            {
                sp.Accept(this);
            }

            foreach (WFSimpleProperty sp in wfc.TranslatableStrings)
            {
                sp.Accept(this);
            }

            foreach (WFComplexProperty cp in wfc.ComplexProperties)
            {
                cp.Accept(this);
            }
        }
        public void VisitWFSimpleProperty(WFSimpleProperty wfs)
        {
            // Shared properties are written under their bare ID, and the writer skips IDs already
            // added.
            if (wfs.IsInfragisticsSharedProps)
            {
                _Writer.AddResourceButSkipDuplicates(wfs.ID, wfs.Obj);
                return;
            }

            string ID = _ControlID + wfs.ID;

            // A RealId replaces the composed key completely.
            if (wfs.RealId != null)
            {
                ID = wfs.RealId;
            }

            _Writer.AddResource(ID, wfs.Obj);
        }

        public void VisitWFComplexProperty(WFComplexProperty wfc)
        {
            // The complex property is folded first, so the object written below reflects its child
            // properties.
            new FoldComplexPropertyVisitor().VisitWFComplexProperty(wfc);

            _Writer.AddResource(_ControlID + wfc.ID, wfc.Obj);
        }

        public void VisitWFBinaryProperty(WFBinaryProperty wfs)
        {
            // We also need to write , since we may have changed the
            // Resource format from one type to another
            if (wfs.Obj != null)
            {
                // Null objects are not written.
                _Writer.AddResource(_ControlID + wfs.ID, wfs.Obj);
            }
        }

        public void VisitUnlinkedStringsList(WFPropertyList wpl)
        {
            if (wpl == null)
            {
                return;
            }

            foreach (WFSimpleProperty wfs in wpl)
            {
                // Unlinked strings get no control prefix.
                _Writer.AddResource(wfs.ID, wfs.Obj);
            }
        }

        public void PostParseStep()
        {
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Prefix of the control currently being visited, set in VisitWFControl and read by each
        /// property visit.
        /// </summary>
        private string _ControlID;
        private global::ReflectionHelper.IBaseResourceWriter _Writer;    // Both ResXWriter/ResIniWriter
        private bool _IsResxWriter;

        #endregion
    }
}
