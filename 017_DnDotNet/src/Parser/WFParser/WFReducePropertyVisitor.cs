/*
 * Strips WFControl property lists down to what still needs to be written out. A root control that
 * was already loaded is cleared completely. A root control that was not loaded first loses
 * properties equal to their base values, then goes through the same default and unchanged
 * filtering as every other control. Complex properties are reduced recursively, and a changed
 * child marks its parent as changed, which decides whether the parent survives.
 */
using DnDotNet.WFControlModel;
using DnDotNet.ReflectionHelper;
using System.Collections.Generic;
using System.Linq;

namespace DnDotNet.Parser.WFParser
{
    /// <summary>
    /// A visitor for decontructing properties.
    /// After <see cref="WFControl"/> instances are reduced, they will only contain properties that need to be possibly written to disk.
    /// </summary>
    public class WFReducePropertyVisitor : ICMReduceVisitor
    {
        #region Constructors
        public WFReducePropertyVisitor(bool writechangesonly)
        {
            // When true, properties whose changedFlag is false are dropped from simple and
            // translatable lists and from unlinked string lists.
            _WriteChangesOnly = writechangesonly;
        }
        #endregion Constructors

        #region Methods

        // A property is removable if its current value is the same as its default one
        private bool ReduceProperty(IWFProperty property)
        {
            // Without a base property there is nothing to compare against, so the property is
            // kept.
            if(property.Base == null)
            {
                return false;
            }

            // Both null counts as equal and removable. Exactly one null counts as different and is
            // kept.
            if (property.Obj == null && property.Base.Obj == null)
            {
                return true;
            }

            if (property.Obj == null || property.Base.Obj == null)
            {
                return false;
            }

            if (property.Obj == property.Base.Obj)   // Reference equal
            {
                return true;
            }

            // Falls back to the value's own Equals. For example, a boxed int 5 against a boxed int
            // 5 is removable even though the references differ.
            if (property.Obj.Equals(property.Base.Obj))   // Value equal
            {
                return true;
            }
            return false;
        }

        private void ReduceBaseProperties(WFControl wfControl)
        {
            // IDs are collected first and removed after each loop, so a list is never changed
            // while it is being enumerated. The same list is cleared and reused for the next
            // section.
            List<string> removableProperties = new List<string>();
            
            #region Simple properties

            foreach (WFSimpleProperty property in wfControl.SimpleProperties)
            {
                if (ReduceProperty(property))
                {
                    removableProperties.Add(property.ID);
                }
            }

            wfControl.SimpleProperties.Remove(removableProperties);

            #endregion

            #region Translatable strings

            removableProperties.Clear();

            foreach (WFSimpleProperty property in wfControl.TranslatableStrings)
            {
                if (ReduceProperty(property))
                {
                    removableProperties.Add(property.ID);
                }
            }

            wfControl.TranslatableStrings.Remove(removableProperties);
            
            #endregion

            #region Complex properties
            // Complex properties are only reduced recursively here and are not compared with their
            // base values.
            foreach (IWFProperty property in wfControl.ComplexProperties)
            {
                property.Reduce(this);
            }
            #endregion
        }

        private bool HasDefaultValue(IWFProperty property)
        {
            // True only when the DefaultValue bit is set in the resolve state.
            if ((property.ResolveState & ResolvingFlags.DefaultValue) == ResolvingFlags.DefaultValue)
            {
                return true;
            }
            return false;
        }

        private void ReduceControlProperties(WFControl wfControl)
        {
            List<string> removableProperties = new List<string>();

            #region Simple properties

            foreach (WFSimpleProperty property in wfControl.SimpleProperties)
            {
                // A simple property is dropped if it carries the default-value flag, whatever the
                // mode. It is also dropped if it is unchanged while only changes are written.
                if ((!property.changedFlag && _WriteChangesOnly) || HasDefaultValue(property))
                {
                    removableProperties.Add(property.ID);
                }
            }

            wfControl.SimpleProperties.Remove(removableProperties);
            #endregion

            #region Translatable strings

            removableProperties.Clear();

            foreach (WFSimpleProperty property in wfControl.TranslatableStrings)
            {
                // Translatable strings ignore the default-value flag and are dropped only in
                // changes-only mode.
                if (!property.changedFlag && _WriteChangesOnly)
                {
                    removableProperties.Add(property.ID);
                }
            }

            wfControl.TranslatableStrings.Remove(removableProperties);
            #endregion

            #region Complex properties

            removableProperties.Clear();

            foreach (IWFProperty property in wfControl.ComplexProperties)
            {
                // Reduce is called before changedFlag is read, so a flag raised while visiting
                // nested content is taken into account. Unchanged complex properties are dropped
                // in both modes.
                property.Reduce(this);
                if (!property.changedFlag)
                {
                    removableProperties.Add(property.ID);
                }
            }

            wfControl.ComplexProperties.Remove(removableProperties);
            #endregion
        }
        #endregion Methods
        
        #region ICMReduceVisitor Members

        public void VisitWFControl(WFControl wfControl)
        {
            // Root controls are told apart from nested ones by a flag bit. Only root controls get
            // the base-value comparison.
            if ((wfControl.ModifiableFlags & ModifiableFlags.IsRootControl) == ModifiableFlags.IsRootControl)
            {
                if ((wfControl.ModifiableFlags & ModifiableFlags.WasAlreadyLoaded) == ModifiableFlags.WasAlreadyLoaded)
                {
                    // An already-loaded root control is emptied and written with nothing.
                    wfControl.Clear();
                    return;
                }
                ReduceBaseProperties(wfControl);
                ReduceControlProperties(wfControl);
            }
            else
            {
                ReduceControlProperties(wfControl);
            }
        }

        public void VisitWFComplexProperties(WFComplexProperty wfComplexProperty)
        {
            // Marks the complex property as changed if any simple child changed or lacks the
            // default-value flag. The flag is only ever set here, never cleared.
            foreach (WFSimpleProperty property in wfComplexProperty.SimpleProperties)
            {
                if ((property.changedFlag) || (!HasDefaultValue(property)))
                {
                    wfComplexProperty.changedFlag = true;
                }
            }

            foreach (WFSimpleProperty property in wfComplexProperty.TranslatableStrings)
            {
                if (property.changedFlag)
                {
                    wfComplexProperty.changedFlag = true;
                }
            }

            // Nested complex properties are reduced first, so their own changedFlag is settled
            // before it is passed up.
            foreach (IWFProperty property in wfComplexProperty.ComplexProperties)
            {
                property.Reduce(this);

                if (property.changedFlag)
                {
                    wfComplexProperty.changedFlag = true;
                }
            }
        }
        
        /// <summary>
        /// Unlinked strings are only filtered in changes-only mode. In that mode, every entry whose
        /// changedFlag is false is removed.
        /// </summary>
        public void VisitUnlinkedStringsList(WFPropertyList wpl)
        {
            if (wpl == null)
            {
                return;
            }

            // Check if property are changed
            if (!_WriteChangesOnly)
            {
                // No need to reduce 
                return;
            }

            List<string> removableProperties = new List<string>();
            removableProperties.AddRange(wpl.Where(prop => !prop.changedFlag).Select(prop => prop.ID));
            wpl.Remove(removableProperties);
        }
        #endregion


        #region Attributes
        private bool _WriteChangesOnly;
        #endregion Attributes
    }
}
