/*
 * Code-behind for a properties pane that takes its view model from the service locator, binds it
 * as DataContext and listens for the view model's IsPinned changes to resize its own grid row
 * span.
 */
using System.ComponentModel;
using System.Windows.Controls;
using CommonServiceLocator;

namespace BRAVATRO.Shell.AldeTro.Views
{
	public partial class PropertiesToolPane
	{
    private ViewModels.PropertiesToolPaneViewModel _vm;

		public PropertiesToolPane()
		{
			InitializeComponent();

      _vm = ServiceLocator.Current.GetInstance<ViewModels.PropertiesToolPaneViewModel>();
      DataContext = _vm;

      _vm.PropertyChanged += _vm_PropertyChanged;
		}

    void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only IsPinned changes act: a pinned pane spans 2 rows of its parent Grid and an unpinned
      // one spans 3.
      if (e.PropertyName == "IsPinned")
        if (_vm.IsPinned) Grid.SetRowSpan(this, 2);
        else Grid.SetRowSpan(this, 3);
    }
	}
}
