using System;
using System.Windows.Forms;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// The abstract base class for all PASSOLO add-in components.
    /// </summary>
    /// <remarks>
    /// Note that you must not call any PASSOLO API functions in the static initializer of managed add-ins because
    /// the <see cref="PAIAddIn"/> and <see cref="ApplicationTools"/> properties are likely not yet initialized.
    /// Instead, you should do your initialization in the <see cref="Initialize"/> method.
    /// </remarks>
    [Serializable]
    public abstract class AddInComponent : MarshalByRefObject
    {
        /// <summary>
        /// This index is passed to AddInManager to find sibling components of the same add-in.
        /// </summary>
        internal int _addInIndex;
        /// <summary>
        /// Set internally. Derived classes cannot see or change it.
        /// </summary>
        AppDomain _defaultDomain;
        CPAIAddIn _paiaddIn;
        CPAIApplicationTools _appTools;

        /// <summary>
        /// Occurs when the add-in component instance has been created.
        /// </summary>
        public event EventHandler<EventArgs> ComponentCreated;
        /// <summary>
        /// Raises ComponentCreated with null arguments. Handlers must not rely on the EventArgs
        /// parameter.
        /// </summary>
        internal void OnComponentCreated()
        {
            // The null check avoids a NullReferenceException when no handler is subscribed.
            if (ComponentCreated != null)
            {
                ComponentCreated(this, null);
            }
        }

        internal int AddInIndex
        {
            get { return _addInIndex; }
            set { _addInIndex = value; }
        }

        internal AppDomain DefaultDomain
        {
            get { return _defaultDomain; }
            set { _defaultDomain = value; }
        }

        /// <summary>
        /// Gets the <see cref="CPAIAddIn"/> object of this add-in, which provides access to the
        /// entry points of all add-in components via the <see cref="IPAINetAddInBase.GetPAINetAddInComponent"/>
        /// and <see cref="IPAINetAddInBase.GetPAINetAddInComponents"/> methods.
        /// </summary>
        public CPAIAddIn PAIAddIn
        {
            // This stays null until the framework sets it, so it must not be read from a static
            // initializer.
            get { return _paiaddIn; }
            internal set { _paiaddIn = value; }
        }

        /// <summary>
        /// Gets the <see cref="CPAIApplicationTools"/> object, which provides a certain set of utility
        /// functions from the hosting application.
        /// </summary>
        public CPAIApplicationTools ApplicationTools
        {
            // Like PAIAddIn, this is only set internally and is null before initialization.
            get { return _appTools; }
            internal set { _appTools = value; }
        }

        /// <summary>
        /// Requests the next instance of the requested component type <typeparamref name="T"/> from
        /// this add-in.
        /// </summary>
        /// <typeparam name="T">The AddInComponent type to request an instance of.</typeparam>
        protected T RequestComponent<T>() where T : AddInComponent
        {
            // The lookup uses this component's own add-in index, so only components of the same
            // add-in are returned.
            return AddInManager.RequestAddInComponent<T>(_addInIndex);
        }
    }

}
