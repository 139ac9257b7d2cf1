using DnDotNet.ReflectionHelper;
using ReflectionHelper;
using ReflectionHelper.Assembly;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace DnDotNet.WFControlModel
{
    /// <summary>
    /// a list of wf controls, a central part of 
    /// information managed in WFControlModel
    /// each control can have a list of properties managed in WFPropertyList
    /// also controls information managed in WFControlModel
    /// </summary>
    public class WFControlList : IEnumerable<WFControl>
    {
        /// <summary>
        /// Keys are control IDs compared with the default (case-sensitive) string comparer, unlike
        /// WFPropertyList, which ignores case.
        /// </summary>
        private Dictionary<string, WFControl> _Controls;
        /// <summary>
        /// List construcor
        /// </summary>
        public WFControlList()
        {
            _Controls = new Dictionary<string, WFControl>();
        }
        /// <summary>
        /// List constructor, initializes the list with the specific count
        /// </summary>
        /// <param name="count">initial capacity of the list</param>
        public WFControlList(int count)
        {
            _Controls = new Dictionary<string, WFControl>(count);
        }

        #region Properties
        /// <summary>
        /// Gets a collection containing wf controls
        /// </summary>
        public ICollection<WFControl> Controls
        {
            get
            {
                return _Controls.Values;
            }
        }
        /// <summary>
        /// Gets the number of elements contained in this list
        /// </summary>
        public int Count
        {
            get
            {
                if (_Controls != null)
                    return _Controls.Count;

                return 0;
            }
        }            
        /// <summary>
        /// Gets the control with the specific name
        /// </summary>
        /// <param name="name">name of required control</param>
        /// <returns>required control if found other wise null</returns>
        public WFControl this[string name]
        {
            get
            {
                return Lookup(name);
            }
        }

        #endregion

        #region IEnumerable<WFControl> Members

        /// <summary>
        /// Gets an enumerator that iterates this collection
        /// </summary>
        /// <returns>
        /// An enumerator that iterates this collection
        /// </returns>
        public IEnumerator<WFControl> GetEnumerator()
        {
            return _Controls.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Controls.Values.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Gets control with the specific name,
        /// works the same as this[string name] accessor
        /// </summary>
        /// <param name="name">name of required control</param>
        /// <returns>required control if found other wise null</returns>
        public WFControl Lookup(string name)
        {
            WFControl ctl;
            // Returns null for an unknown name instead of throwing; a null name makes TryGetValue
            // throw ArgumentNullException.
            if (_Controls.TryGetValue(name, out ctl))
                return ctl;

            return null;
        }
        /// <summary>
        /// determines if the list contains the given controlName
        /// </summary>
        /// <param name="controlName">control name to test</param>
        /// <returns>true if controlName is a member of the control name list</returns>
        public bool ContainsKey(string controlName)
        {
            // Null or empty names are rejected with ArgumentNullException even though an empty key
            // could otherwise be stored.
            if (String.IsNullOrEmpty(controlName))
                throw new ArgumentNullException("Control name is null/empty");

            // The null check on _Controls only guards the dictionary field; both constructors
            // always set it.
            return _Controls != null && _Controls.ContainsKey(controlName);
        }
		/// <summary>
		/// determines if the list contains the given controlName
		/// and the comparison occurs with the specific StringComparison
		/// </summary>
		/// <param name="controlName">control name to test</param>
		/// <param name="comparison">comparison method</param>
		/// <returns>true if controlName is a member of the control name list</returns>
		public bool ContainsKey(string controlName, StringComparison comparison)
		{
			if (String.IsNullOrEmpty(controlName))
				throw new ArgumentNullException("Control name is null/empty");
			if(_Controls != null)
			{
				// This is a linear scan over all keys so that a comparison other than the
				// dictionary's own can be used, for example OrdinalIgnoreCase matching "button1"
				// to "Button1".
				foreach(string s in _Controls.Keys)
				{
					if( s.Equals(controlName, comparison) )
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// adds a control to the control list
        /// this method will overwrite existing keys, we can
        /// add a same id because resources are shared between
        /// WFProperty lists of controls.
		/// </summary>
		/// <param name="control">control to add to the control list </param>
		public void Add(WFControl control)
        {
            // A second control with the same ID replaces the first rather than throwing, so the
            // last one added wins.
            if (_Controls.ContainsKey(control.ID))
            {
                _Controls[control.ID] = control;
                return;
            }

            _Controls.Add(control.ID, control);
        }
        /// <summary>
        /// append the list of source controls with this
        /// </summary>
        /// <param name="controls">source controls to append</param>
        /// <param name="deepCopy">do we need a deep copy ?</param>
        public void AppendControls(WFControlList controls, bool deepCopy)
        {
            // Each source control is wrapped in a new WFControl, so this list never shares
            // WFControl instances with the source; deepCopy only decides how much inside them is
            // copied.
            foreach (WFControl c in controls)
            {
                if(deepCopy)
                {
                    Add(new WFControl(c, true));
                }
                else
                {
                    Add(new WFControl(c));
                }
            }
        }                
        /// <summary>
        /// Test that the specified Type is exists and loadable,
        /// if not fit inner global parse information.
        /// </summary>
        /// <param name="control">source controls to test</param>
        /// <returns>true if extis or true;</returns>
        public bool ProbeAddControl(WFControl control)
        {
            bool exists;

            // The type name is reduced to a qualified assembly name before the assembly lookup.
            string controlName = ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(control.Type);
            object rt = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(controlName);

            // Checks run in order: assembly first, then type, then load, and only the first
            // failure is recorded in ResolveState and in the global missing references.
            if (rt == null)
            {
                control.ResolveState = ResolvingFlags.UnresovledDependecy;
                GlobalParseData.Singleton().ParseInfos.AddMissingReference(control.Type, ResolvingFlags.UnresovledDependecy);
                exists = false;
            }
            else
            {
                bool? ret = DotNetHelper.TypeProbe(control.Type);

                // A null result from TypeProbe means the type was not found, and false means it
                // was found but failed to load.
                if (ret == null)
                {
                    control.ResolveState = ResolvingFlags.Unresolved;
                    GlobalParseData.Singleton().ParseInfos.AddMissingReference(control.Type, ResolvingFlags.Unresolved);
                    exists = false;
                }
                else
                {
                    if (ret == true)
                    {
                        exists = true;
                    }
                    else
                    {
                        control.ResolveState = ResolvingFlags.InstantiationError;
                        GlobalParseData.Singleton().ParseInfos.AddMissingReference(control.Type, ResolvingFlags.InstantiationError);
                        exists = false;
                    }
                }
            }
            // The control is added whether or not it resolved, so callers must check the return
            // value or ResolveState rather than whether it is in the list.
            this.Add(control);
            return exists;
        }
        /// <summary>
        /// removes the specific control with the specific name from this
        /// </summary>
        /// <param name="controlName">control name to remove</param>
        /// <param name="comparison">comparison method</param>
        public bool Remove(string controlName, StringComparison comparison)
		{
			// Stops at the first key that matches, so with a case-insensitive comparison and keys
			// "a" and "A" only one of them is removed. Returning right after Remove keeps the
			// enumeration from going on over a changed dictionary.
			foreach(string s in _Controls.Keys)
			{
				if( s.Equals(controlName, comparison) )
				{
					return _Controls.Remove(s);
				}
			}
            return false;
		}
	}   
}
