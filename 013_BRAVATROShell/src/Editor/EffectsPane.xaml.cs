using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BRAVATRO.Shell.Editor
{
    /// <summary>
    /// Interaction logic for EffectsPane.xaml
    /// </summary>
    public partial class EffectsPane : UserControl
    {
        /// <summary>
        /// Registered with empty metadata, so the default is null and no change callback runs;
        /// bindings see a null Effects until a collection is assigned.
        /// </summary>
        public static readonly DependencyProperty EffectsProperty =
            DependencyProperty.Register("Effects", typeof(IEnumerable), typeof(EffectsPane), new UIPropertyMetadata());

        /// <summary>
        /// Initializes a new instance of the EffectsPane class.
        /// </summary>
        public EffectsPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the effects.
        /// </summary>
        /// <value>The effects.</value>
        public IEnumerable Effects
        {
            // The getter must read only through GetValue, because XAML bindings bypass this
            // wrapper.
            get
            {
                return (IEnumerable)GetValue(EffectsProperty);
            }
            set
            {
                this.SetValue(EffectsProperty, value);
            }
        }
    }
}
