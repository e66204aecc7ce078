using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Print.Controls
{
    /// <summary>One entry of a ComboWithCheckboxes: its title, check state and data.</summary>
    public class CwcbNode
    {
        public CwcbNode(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public bool IsSelected { get; set; }

        public long NodeData { get; set; }

        /// <summary>The entry's place in its list, set when it is added.</summary>
        public int Order { get; set; }
    }

    /// <summary>The entries of a ComboWithCheckboxes; each added node gets its index as Order.</summary>
    public class ObservableCwcbNodeList : ObservableCollection<CwcbNode>
    {
        protected override void InsertItem(int index, CwcbNode item)
        {
            base.InsertItem(index, item);
            for (int i = index; i < Count; i++)
                this[i].Order = i;
        }
    }

    /// <summary>
    /// A drop-down list of check boxes over CwcbNode items; ticking one sets the node's IsSelected
    /// and raises CheckBoxChanged.
    /// </summary>
    public class ComboWithCheckboxes : ComboBox
    {
        public static readonly RoutedEvent CheckBoxChangedEvent =
            EventManager.RegisterRoutedEvent("CheckBoxChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(ComboWithCheckboxes));

        public ComboWithCheckboxes()
        {
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding("Title"));
            check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsSelected") { Mode = System.Windows.Data.BindingMode.OneWay });
            check.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(OnCheck));
            check.AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(OnCheck));
            ItemTemplate = new DataTemplate { VisualTree = check };
        }

        public event RoutedPropertyChangedEventHandler<bool> CheckBoxChanged
        {
            add { AddHandler(CheckBoxChangedEvent, value); }
            remove { RemoveHandler(CheckBoxChangedEvent, value); }
        }

        private void OnCheck(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            var node = box.DataContext as CwcbNode;
            bool isChecked = box.IsChecked == true;
            if (node == null || node.IsSelected == isChecked)
                return;
            node.IsSelected = isChecked;
            RaiseEvent(new RoutedPropertyChangedEventArgs<bool>(!isChecked, isChecked, CheckBoxChangedEvent));
        }
    }
}
