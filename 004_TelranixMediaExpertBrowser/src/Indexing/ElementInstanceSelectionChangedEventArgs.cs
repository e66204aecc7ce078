/*
 * Event arguments carrying the ElementInstance whose selection changed; only the constructor can
 * set the instance.
 */
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
	public class ElementInstanceSelectionChangedEventArgs : EventArgs
	{
		public ElementInstanceSelectionChangedEventArgs(ElementInstance elementInstance)
		{
			ElementInstance = elementInstance;
		}

		public ElementInstance ElementInstance
		{
			get; private set;
		}
	}
}
