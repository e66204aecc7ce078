/*
 * Event arguments carrying the ElementInstance that was added; the property stays publicly
 * settable after construction.
 */
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
	public class ElementInstanceAddedEventArgs : EventArgs
	{
		public ElementInstanceAddedEventArgs(ElementInstance elementInstance)
		{
			ElementInstance = elementInstance;
		}

		public ElementInstance ElementInstance { get; set; }
	}
}
