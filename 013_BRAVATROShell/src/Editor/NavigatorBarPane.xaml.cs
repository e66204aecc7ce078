/*
 * Code-behind for a WPF user control that only loads its XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;

namespace BRAVATRO.Shell.Editor
{
    public partial class NavigatorBarPane : UserControl
    {
        public NavigatorBarPane()
        {
            // Without this call, the elements declared in the markup are never created.
            this.InitializeComponent();
        }
    }
}
