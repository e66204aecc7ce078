/*
 * A user control around a list whose UpdateBinding makes the selected item be read again from its
 * bound source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranix.Core;

namespace Telranix.AldeTro.DesignSurface.Controls
{
    /// <summary>
    /// Interaction logic for PrintEditPager.xaml
    /// </summary>
    public partial class PrintEditPager : UserControl
    {
        public PrintEditPager()
        {
            InitializeComponent();
        }

        public void UpdateBinding()
        {
            // Setting the same Binding again replaces the current expression with a fresh one,
            // which re-reads the source.
            var b = ListBox.GetBindingExpression(ListBox.SelectedItemProperty).ParentBinding;
            if (b != null)
                ListBox.SetBinding(ListBox.SelectedItemProperty, b);
        }
    }
}
