/*
 * Defines job kinds as bit flags that can be combined.
 */
using System;
using System.Windows;
using Telranix.MediaExpert.Browser.Controls;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Properties;

namespace Telranix.MediaExpert.Browser.Caching
{
	[Flags]
	public enum JobType
	{
		None = 0,
		Download = 1,
		Upload = 2,
		/// <summary>
		/// 3 equals Download | Upload, so Force sets both of those flags.
		/// </summary>
		Force = 3
	}
} 
