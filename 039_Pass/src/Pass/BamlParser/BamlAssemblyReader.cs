/*
 * Collects the compiled BAML entries embedded in an assembly's resources. The constructor runs the
 * scan once. Each manifest resource stored in the assembly itself is opened with a ResourceReader.
 * Every entry whose key ends in .baml becomes a BamlStream tagged with a component URI, and the
 * list is exposed through BamlStreams.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
	public class BamlAssemblyReader
	{
		private string m_File;
		private Assembly _asm;
		private BamlStream[] _streams;
					
		public BamlAssemblyReader(Assembly asm)
		{
		  _asm = asm;
			GetStreams();
		}
		
			
		private void GetStreams()
		{
			try
			{
				if (_asm == null)
				{
					_asm = Assembly.ReflectionOnlyLoadFrom(m_File);
				}

				List<BamlStream> streams = new List<BamlStream>();

				foreach (string str in _asm.GetManifestResourceNames())
				{
					// Resources linked from another assembly are skipped; only those whose data
					// lives in this assembly are opened.
					if ((_asm.GetManifestResourceInfo(str).ResourceLocation & ResourceLocation.ContainedInAnotherAssembly) == 0)
					{
						Stream stream = _asm.GetManifestResourceStream(str);
						System.Resources.ResourceReader reader = null;
		            
						try
						{
							reader = new System.Resources.ResourceReader(stream);
						}
						catch
						{
							// A resource that ResourceReader cannot read, such as one not in
							// .resources format, is skipped and the scan moves on.
							continue;
						}

						foreach (DictionaryEntry k in reader)
						{
							// The key is lowercased before the test, so Page.BAML matches as well
							// as page.baml.
							if (k.Key.ToString().ToLower().EndsWith(".baml"))
							{
								string name = k.Key.ToString();
								IDotNetStream data = DotNetCoreFrameworkCommon.GetDotNetStream(k.Value);

								if (data == null)
								{
									// One entry without stream data ends the whole scan with an
									// exception, so the constructor fails and no partial list is
									// kept.
									throw new Exception("no stream: "+name);
								}

								BamlStream bs = new BamlStream(data, name);

								string asmName = _asm.FullName;
								// For key main.baml the URI is "/", then the assembly's full name,
								// then ";component/main.baml".
								Uri locationUri = new Uri("/" + asmName + ";component/" + name, UriKind.RelativeOrAbsolute);

								bs.ResourceLocation = locationUri;

								streams.Add(bs);
							}
						}

					}
				}
				_streams = streams.ToArray();
			}
			catch (BadImageFormatException)
			{
				throw;
			}
		}

		public BamlStream[] BamlStreams
		{
			get
			{
				return _streams;
			}
		}
	}
}
