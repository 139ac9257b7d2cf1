/*
 * Walks a control's complex properties and hands each one with a non-null object to
 * DotNetHelper.VisitWFComplexProperty, passing itself as the IDotNetFoldComplexPropertyVisitor.
 * Its OnGetPropertyValue looks up a child property by ID and visits that child first, so nested
 * complex properties are handled before their object is read. It then returns the child's object.
 * Simple, binary and unlinked-string visits and PostParseStep do nothing.
 */
using DotNetCoreSupport.Common;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;

namespace DnDotNet.WFControlModel
{
    public class FoldComplexPropertyVisitor : ICMVisitor, IDotNetFoldComplexPropertyVisitor
    {
        #region ICMVisitor Members

        public void VisitWFControl(WFControl wfControl)
        {
            if (wfControl.ComplexProperties == null)
                return;
            foreach (IWFProperty wfProperty in wfControl.ComplexProperties)
            {
                wfProperty.Accept(this);
            }
        }

        public void VisitWFSimpleProperty(WFSimpleProperty wfProperty)
        {
        }

        public void VisitWFBinaryProperty(WFBinaryProperty wfProerty)
        {

        }

        public void VisitWFComplexProperty(WFComplexProperty wfProperty)
        {
            if (wfProperty.Obj == null)
                return;
            DotNetHelper.VisitWFComplexProperty(this, wfProperty);
        }

        //IDotNetFoldComplexPropertyVisitor
        public bool OnGetPropertyValue(IDotNetWFProperty dotNetProperty,
            string propertyID, bool isSimple, ref object propertyObj)
        {
            IWFProperty wFProperty = (dotNetProperty as WFComplexProperty).GetResourceProperty(propertyID);
            // A complex child with a null object still counts as found and yields null; only a
            // simple one with a null object returns false.
            if (wFProperty == null || (isSimple && wFProperty.Obj == null))
                return false;
            wFProperty.Accept(this);
            propertyObj = wFProperty.Obj;
            return true;
        }

        public void VisitUnlinkedStringsList(WFPropertyList wpl)
        {

        }

        public void PostParseStep() { }
        #endregion
    }
}
