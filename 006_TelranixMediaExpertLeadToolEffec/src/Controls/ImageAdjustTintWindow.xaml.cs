/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent.
 */
using System.Windows.Controls;
namespace Telranix.MediaExpert.LeadToolEffects.Controls
{
	public partial class AdjustTintControl : UserControl
	{
		public AdjustTintControl()
		{
			this.InitializeComponent();
		}
	}
}
