/*
 * Bridges a trigger to an ICommand. When invoked, it executes Command with its own
 * CommandParameter, or with the parameter the trigger passed in if none is set.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    public class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction), new UIPropertyMetadata());
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), new UIPropertyMetadata());

        protected override void Invoke(object parameter)
        {
            object command = parameter;
            // ReadLocalValue reports a local value or a binding, so an explicit CommandParameter,
            // even null, replaces the trigger's parameter. A value from a style or the property
            // default does not.
            if (base.ReadLocalValue(CommandParameterProperty) != DependencyProperty.UnsetValue)
            {
                command = base.GetValue(CommandParameterProperty);
            }
            // A null Command makes the invocation do nothing.
            if (this.Command != null)
            {
                this.Command.Execute(command);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)base.GetValue(CommandProperty);
            }
            set
            {
                base.SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return base.GetValue(CommandParameterProperty);
            }
            set
            {
                base.SetValue(CommandParameterProperty, value);
            }
        }
    }
}
