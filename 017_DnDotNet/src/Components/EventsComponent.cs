/*
 * Handles project events: removing a project clears the parser assembly cache, and the end of all
 * global check tests starts the global report. Other events are ignored.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

using DnDotNet.Parser.WFParser;
using DnDotNet.Tools;

namespace DnDotNet.Components
{
	public class EventsComponent : Events
	{
		public override uint OnProjectEvent(PassoloEvent ev, CPAIProject project)
		{
			if (ev == PassoloEvent.EVENT_PROJECT_REMOVED)
			{
				ParserAppDomain.ClearAssemblyCache();
			}
			else
			{
				if (ev == PassoloEvent.EVENT_GLOBALCHECKREPORT_AFTERALLTESTS)
				{
					ReportGenerator.BeginGenerateGlobalReport();
				}
			}			
			// The result is 0 for every event.
			return 0;
		}
	} // end of EventsComponent class

}
