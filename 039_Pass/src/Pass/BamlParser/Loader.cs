/*
 * Loads one parsed BAML tree into a WPF designer surface and collects what the build reports. The
 * constructor parses the stream. CreateDesignerSurface then makes sure an Application exists,
 * rebuilds its resources from the cached application resources when a global update is pending,
 * and builds the root container with this Loader as endpoint. During that build OpenVisualScope
 * records each created visual and the uid callbacks fill InstanceMap, so CreatedVisuals,
 * InstanceMap, RootContainer and Host hold results only after CreateDesignerSurface has run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
	internal class Loader:IBuilderEndPoint
	{
		BamlElement _tree;
		IDotNetStream _stream;
		Uri _location;
		string _resourceName;
		ElementRootType _rootType;
		DesignerHost _host;
		IRootContainer _rootContainer;

		/// <summary>
		/// Visuals in creation order. A parent comes before its children because a scope opens
		/// before the properties are built.
		/// </summary>
		List<System.Windows.Media.Visual> _createdVisuals=new List<System.Windows.Media.Visual>();
		/// <summary>
		/// Maps each uid to the first object reported for it.
		/// </summary>
		Dictionary<string, object> _instanceMap = new Dictionary<string, object>();
		VisualTreeBuilder _visualTreeBuilder = new VisualTreeBuilder();


		public Loader(IDotNetStream stream, Uri location,string resourceName, SupportedFormats format, ElementRootType rootType)   
		{
			// The tree is parsed right away, while building waits for CreateDesignerSurface.
			IWpfParser parser = ParserFactory.GetParser(stream, format);
			_tree = parser.RootElement;
			_stream = stream;
			_location = location;
			_resourceName = resourceName;
			_rootType = rootType;
		}

		public DesignerHost Host
		{
			get { return _host; }
			set { _host = value; }
		}

		public IRootContainer RootContainer
		{
			get { return _rootContainer; }
		}

		public List<System.Windows.Media.Visual> CreatedVisuals
		{
			get { return _createdVisuals; }
		}


		public Dictionary<string, object> InstanceMap
		{
			get { return _instanceMap; }
		}

		public static Type GetRootType(BamlElement rootElement)
		{
			try
			{
				return RuntimeHelper.GetTypeFromTypeDeclaration(rootElement.TypeDeclaration);
			}
			catch
			{
				// Any failure to resolve the type yields null instead of an exception.
				return null;
			}
		}

		public void CreateDesignerSurface()
		{
			Grid outerContainer = new Grid();
			Grid innerContainer = new Grid();

			DesignerSurface surface = new DesignerSurface();

			try
			{
				System.Windows.Application app = System.Windows.Application.Current;
				// When no Application is running, one is created, and a failure to create it is
				// ignored.
				if (app == null)
				{
					try
					{
						app = new System.Windows.Application();
					}
					catch
					{
					}
				}
				

				if (App.BamlHelper.Cache.HasApplicationResources && App.BamlHelper.NeedsGlobalUpdate)
				{
					BamlElement rootAppResources = App.BamlHelper.Cache.GetParserForAppResources().RootElement;
					BamlElement resources = null;

					// The first Dictionary property named Resources ends the search. Its value may
					// be the dictionary element itself or a list whose first item is used.
					foreach (BamlProperty prop in rootAppResources.Properties)
					{
						if (prop.PropertyType == DotNetCoreSupport.Common.PropertyType.Dictionary &&
							prop.PropertyDeclaration.Name == "Resources")
						{
							if (prop.Value is BamlElement)
							{
								resources = prop.Value as BamlElement;
								break;
							}
							else if (prop.Value is System.Collections.IList)
							{
								resources = (prop.Value as System.Collections.IList)[0] as BamlElement;
								break;
							}
							else
							{
								break;
							}
						}
					}
					if (resources != null)
					{
						// Existing application resources are cleared before the rebuild, so a
						// failed build leaves them empty.
						app.Resources.Clear();
						ClrObjectBuilder builder = new ResourceDictionaryBuilder(resources, null, null);

						System.Windows.ResourceDictionary dict = null;
						try
						{
							dict = builder.BuildObject() as System.Windows.ResourceDictionary;
						}
						catch (Exception ex)
						{
							App.BamlHelper.GetDotNetMessages().AddError("Could not load application resources " 
								+ DotNetCoreSupport.Common.DotNetLog.GetExceptionMessage(ex));
						}
						if (dict != null)
						{
							// Entries are copied one at a time, and an entry that cannot be added
							// is skipped. The update flag is reset only when a dictionary was
							// built, so a failed build is tried again on the next call.
							System.Collections.IDictionaryEnumerator enumerator = dict.GetEnumerator();
							while (enumerator.MoveNext())
							{
								try
								{
									app.Resources.Add(enumerator.Key, enumerator.Value);
								}
								catch
								{
								}

							}
							App.BamlHelper.NeedsGlobalUpdate = false;
						}

					}
				}

				// The root type comes from the requested root kind first and, failing that, from
				// the tree's own type declaration.
				Type windowType = RuntimeHelper.GetElementRootTypeClrType(_rootType);

				// default value that returned in case of EmdedDocContainer
				if (windowType == null)				
					windowType = GetRootType(_tree);
				
				outerContainer.Children.Add(innerContainer);
				
				// windowType may still be null here, when GetRootType cannot resolve the
				// type.
				ClrObjectBuilder container = RootContainerFactory.CreateByType(windowType, _tree);

				if (container != null)
				{
					// With this Loader as endpoint, all nested builders report their visuals and
					// uids back here.
					container.DefineEndpoint(this);
					container.Location = _location;
					container.ResourceName= _resourceName;

					container.BuildObject();
          
					// The container is cast to IRootContainer, so the factory's builder has to
					// implement it.
					innerContainer.Children.Add(((IRootContainer)container).OuterContainerElement);
          
                    _rootContainer = container as IRootContainer;
					_host = new DesignerHost(outerContainer, innerContainer, surface, container as IRootContainer);
					_host.HierarchyTree = _visualTreeBuilder.Tree;
				}

			}
			catch 
			{
				// On any failure the outer grid is emptied and the exception is rethrown.
				outerContainer.Children.Clear();
				throw;
			}

		}

		#region IBuilderEndPoint Members

		public void ObjectWithUidCreated(string uid, object instance)
		{
			// A repeated uid is ignored, which keeps the first instance.
			if (!_instanceMap.ContainsKey(uid))
			{
				_instanceMap.Add(uid, instance);
			}
		}

		#endregion

		public void OpenVisualScope(string text, System.Windows.Media.Visual visual)
		{
			// The label text is not stored; only the visual is recorded. Nothing is tracked per
			// scope, which is why CloseVisualScope is empty.
			_createdVisuals.Add(visual);
		}

		public void CloseVisualScope()
		{
		}



		#region IBuilderEndPoint Members


		public void DependencyObjectCreated(string uid, System.Windows.DependencyObject dpo)
		{
			// As with ObjectWithUidCreated, the first object reported for a uid is kept.
			if (!_instanceMap.ContainsKey(uid))
			{
				_instanceMap.Add(uid, dpo);
			}
		}

		#endregion
	}
}
