/*
 * Names the display formats of a date-time picker: long, short, time and a custom format.
 */
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Browser.Controls
{
 	public enum DateTimePickerFormat
	{
		Long,
		Short,
		Time,
		Custom
	}
}
