using System;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// The abstract base class for all PASSOLO add-in component implementations that maintain a 
    /// reference to an <see cref="AddIn"/> instance in the "parent" AppDomain.
    /// </summary>
    /// <remarks>
    /// Note that you must not call any PASSOLO API functions in the static initializer of managed add-ins because
    /// the <see cref="PAIAddIn"/> and <see cref="AddIn.ApplicationTools"/> properties are likely not yet initialized.
    /// Instead, you can do your initialization in the <see cref="AddIn.Initialize"/> method.
    /// </remarks>
    public abstract class AddInComponentWithInstance : AddInComponent
    {
        /// <summary>
        /// This stays null until the framework assigns it. It is only set internally.
        /// </summary>
        AddIn _addInInstance;

        /// <summary>
        /// Gets the <see cref="AddIn"/> instance in the "parent" AppDomain.
        /// </summary>
        public AddIn AddInInstance
        {
            // Gives components access to the entry-point AddIn object in the parent AppDomain.
            get { return _addInInstance; }
            internal set { _addInInstance = value; }
        }
    }
}
