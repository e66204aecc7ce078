using System.Windows.Controls;

namespace Telranix.Tools.Controls
{
    /// <summary>
    /// Overrides the TextBox class to to the binding source update at a customized event
    /// </summary>
    public class SerialTextBox : TextBox
    {
        /// <summary>
        /// Pushes Text to its binding source on every change, instead of TextBox's default update
        /// on focus loss, so bound serial checks run per keystroke.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            System.Windows.Data.BindingExpression be =
               this.GetBindingExpression(TextBox.TextProperty);

            if (be != null)
                be.UpdateSource();
        }
    }
}
