/*
 * Event arguments carrying a single Source, which can still be set after construction.
 */
using System;

namespace Telranix.MediaExpert.Browser.Helpers
{
	public class SourceManipulationEventArgs : EventArgs
	{
		public SourceManipulationEventArgs(Source source)
		{
			this.Source = source;
		}

		public Source Source { get; set; }
	}
}
