/*
 * Flags for which date a filter searches; Both is 1 | 2.
 */
using System;

namespace Telranix.MediaExpert.Browser
{
	[Flags]
	public enum FilterSearchDateBy
	{
		DateTaken = 1,
		DateModified = 2,
		Both = 3
	}
}
