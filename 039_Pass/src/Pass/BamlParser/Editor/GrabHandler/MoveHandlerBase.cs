using DotNetCoreSupport.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pass.BamlParser.Editor.GrabHandler
{
    /// <summary>
    /// Base class for drag handlers. Subclasses apply moves live and report the final value once in
    /// MoveFinished.
    /// </summary>
    abstract class MoveHandlerBase
    {
        private FrameworkElement _element;
        private FrameworkElement _parent;

        private bool _hasChanges = false;
        protected bool HasChanges
        {
            get { return this._hasChanges; }
            set { this._hasChanges = value; }
        }

        public event EventHandler<ChangePropertyEventArgs> PropertyChanged;

        /// <summary>
        /// Move X direction.
        /// </summary>
        /// <param name="deltaX">The delta x.</param>
        public abstract void MoveX(double deltaX);
        /// <summary>
        /// Move Y direction.
        /// </summary>
        /// <param name="deltaY">The delta y.</param>
        public abstract void MoveY(double deltaY);


        /// <summary>
        /// A handler moves nothing until properties are registered through AddAvailableProperty.
        /// Lookup uses List.Contains, that is, Equals on the property objects.
        /// </summary>
        private List<ILayoutProperty> _availableProperties = new List<ILayoutProperty>();

        /// <summary>
        /// Init with moved element and parent element
        /// </summary>
        /// <param name="element">The moved element.</param>
        /// <param name="parentElement">The parent element.</param>
        public MoveHandlerBase(FrameworkElement element, FrameworkElement parentElement)
        {
            this._element = element;
            this._parent = parentElement;
        }
        /// <summary>
        /// Adds the available property.
        /// </summary>
        /// <param name="property">The property.</param>
        public void AddAvailableProperty(ILayoutProperty property)
        {
            _availableProperties.Add(property);
        }

        protected virtual void OnPropertyChanged(object sender, ChangePropertyEventArgs e)
        {
            // Events are suppressed unless a move set HasChanges, so subclasses must clear the
            // flag only after raising.
            if (!_hasChanges) return;

                // Copied to a local so an unsubscribe between the check and the call cannot cause
                // a null call.
                var handler = this.PropertyChanged;
                if (handler != null) handler(sender, e);
        }

       
        /// <summary>
        /// Moves the finished. Trigger for actual event update.
        /// </summary>
        public abstract void MoveFinished();

        protected bool HasLayoutProperty(ILayoutProperty property)
        {
            return this._availableProperties.Contains(property);
        }
    }
}
