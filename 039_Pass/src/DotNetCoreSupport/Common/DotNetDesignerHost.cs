/*
 * Wraps a designer host, exposing its root component in wrapped form and the raw host to internal
 * code.
 */
using System.ComponentModel.Design;

using DotNetCoreSupport.Common.Editor;

namespace DotNetCoreSupport.Common
{
	public class DotNetDesignerHost : IDotNetDesignerHost
	{
		private IDesignerHost Host;

		public DotNetDesignerHost(IDesignerHost designerHost)
		{
			Host = designerHost;
		}

		public IDotNetComponent GetRootComponent()
		{
			if (Host.RootComponent != null)
				return DotNetComponent.WrapComponent(Host.RootComponent)!;

			// Callers get null when the host has no root component.
			return null!;
		}

		internal IDesignerHost GetDesignerHost()
		{
			return Host;
		}
	}
}
