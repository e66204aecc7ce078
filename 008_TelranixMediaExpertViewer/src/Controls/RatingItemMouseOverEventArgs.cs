/*
 * Event data carrying a hovered rating value and a cancel flag, both set once by the constructor
 * and read-only afterwards.
 */
using System;

namespace Telranix.MediaExpert.Viewer.Controls
{
	internal class RatingItemMouseOverEventArgs : EventArgs
	{
		public RatingItemMouseOverEventArgs( int value, bool cancel )
		{
			RatingValue = value;
			Cancel = cancel;
		}
		public bool Cancel
		{
			get;
			private set;
		}
		public int RatingValue
		{
			get;
			private set;
		}
	}
}
