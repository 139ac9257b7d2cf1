/*
 * Compares the AutoScaleDimensions stored in a form's designer source with a current value and
 * passes the pair to the mediator's scale setting when they differ. The stored value is read from
 * the form's "$this" token, or else from the nearest base editor that defines it. Scaling is
 * skipped when the form token is missing, when no stored size is found, when the Font fails to
 * read, or when either size is not positive.
 */
using DraviRia;
using System.Drawing;
using DnDotNet.WFControlModel;
using DotNetCoreSupport.Common.Editor;
using System.ComponentModel;
using Pass.AddIn.Core;

namespace DnDotNet.Editor.WFEditor
{
    static class WFDesignerTools
    {
        /// <summary>
        /// The value is taken as source text and parsed with the SizeF type converter using the
        /// invariant culture. Null is returned when the token is null or the property has no value.
        /// </summary>
        static SizeF? GetASD(CPAIToken2 token)
        {
            if (token != null)
            {
                DotNetObjectValue? value = token.GetPropertyValue(
                    "AutoScaleDimensions",
                    typeof(SizeF).AssemblyQualifiedName,
                    PropSelectionType.Source);

                if (value.HasValue)
                    return TypeDescriptor.GetConverter(typeof(SizeF)).ConvertFromInvariantString(value.Value.Text) as SizeF?;
            }
            return null;
        }

        /// <summary>
        /// Searches only the base chain, nearest first, not editorControler itself. It stops when a
        /// controller has no base; for example, base A without the value and base B with it gives
        /// B's size.
        /// </summary>
        static SizeF? GetASD(QuarovioEditorControler editorControler, string componentName)
        {
            QuarovioEditorControler baseControler = editorControler.GetBaseEditorControler();
            if (baseControler != null)
            {
                SizeF? size = GetASD(baseControler.GetReadOnlyToken(componentName));
                if (size.HasValue)
                    return size;
                return GetASD(baseControler, componentName);
            }

            return null;
        }

        public static void CalculateFormScale(QuarovioEditorControler _editorControler, SizeF formASD, DesignWindowMediator _mediator)
        {
            CPAIToken2 formToken = _editorControler.GetReadOnlyToken("$this");
            if (formToken == null)
                return;

            SizeF? formDesignSize = GetASD(formToken);
            if (!formDesignSize.HasValue)
                formDesignSize = GetASD(_editorControler, "$this");
            if (!formDesignSize.HasValue)
                return;

            // Reading .Value on an absent Font throws, as does a failed conversion; either is
            // caught and scaling is skipped. The font itself is not used.
            try
            {
                DotNetObjectValue fontValue = formToken.GetPropertyValue("Font", null, PropSelectionType.Source).Value;
                fontValue.GetFont();
            }
            catch
            {
                return;
            }

            if (formDesignSize.Value.Width < 0 || formDesignSize.Value.Height < 0)
                return;
            // A zero width or height in the stored size is treated as unusable and skips scaling.
            if (formDesignSize.Value.Width == 0 || formDesignSize.Value.Height == 0)
                return;
            if (formASD.Width <= 0 || formASD.Height <= 0)
                return;
            // Equal sizes need no scaling. Stored 6x13 and current 7x15 call SetScaleValue(7x15,
            // 6x13): the current size first, the stored size second.
            if (formDesignSize.Value.Width == formASD.Width && formDesignSize.Value.Height == formASD.Height)
                return;

            _mediator.SetScaleValue(formASD, (SizeF)formDesignSize);
        }
    }
}
