/*
 * Holds a pair of scale converters built from two size values, one for each direction, and routes
 * named property values through them. SetScaleValue must run before ScaleFactorGetter,
 * ScaleFactorSetter or either GetScaleValue method is used, and IsWindowScaled tells whether it
 * has.
 */
using System;

using System.Drawing;

namespace DotNetCoreSupport.Common.Editor
{
    class DesignWindowMediator
    {
        // SAL-4742 - All the scale value changes are moved here.
        private ScaleValueHelper _scaleValueGetter = null;
        private ScaleValueHelper _scaleValueSetter = null;

        public DesignWindowMediator()
        {

        }

        internal bool IsWindowScaled
        {
            get
            {
                return _scaleValueGetter != null;
            }
        }       
        /// <summary>
        /// Reads the helper directly, so reading this before SetScaleValue throws a
        /// NullReferenceException.
        /// </summary>
        internal SizeF ScaleFactorGetter
        {
            get
            {
                return _scaleValueGetter.ScaleFactor;
            }
        }

        internal SizeF ScaleFactorSetter
        {
            get
            {
                return _scaleValueSetter.ScaleFactor;
            }
        }

        /// <summary>
        /// The getter divides form size by resource size and the setter does the reverse, so the
        /// two factors are reciprocals: form width 96 and resource width 120 give 0.8 and 1.25.
        /// Float division by a zero width yields infinity or NaN rather than an exception.
        /// </summary>
        internal void SetScaleValue(SizeF formASD, SizeF resASD)
        {
            _scaleValueGetter = new ScaleValueHelper(formASD.Width / resASD.Width, formASD.Height / resASD.Height);
            _scaleValueSetter = new ScaleValueHelper(resASD.Width / formASD.Width, resASD.Height / formASD.Height);
        }

        internal void GetScaleValueGetter(string memberName, ref DotNetObjectValue value)
        {
            if (_scaleValueGetter == null)
            {
                throw new Exception("No scale value is set");
            }
            _scaleValueGetter.GetScaleValue(memberName, ref value);
        }

        internal void GetScaleValueSetter(string memberName, ref DotNetObjectValue value)
        {
            if (_scaleValueGetter == null)
            {
                throw new Exception("No scale value is set");
            }          
            _scaleValueSetter.GetScaleValue(memberName, ref value);
        }
    }       
}
