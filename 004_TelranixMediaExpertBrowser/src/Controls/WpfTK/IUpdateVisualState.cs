/*
 * Declares one method that refreshes a control's visual state, with or without animated
 * transitions.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

namespace Telranix.MediaExpert.Browser.Controls.WpfTK
{
	internal interface IUpdateVisualState
	{
		void UpdateVisualState(bool useTransitions);
	}
}
