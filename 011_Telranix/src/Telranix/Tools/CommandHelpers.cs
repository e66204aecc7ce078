namespace System.Windows.Input
{
    /// <summary>
    /// Binds a routed command to handlers for every instance of a control type.
    /// </summary>
    public static class CommandHelpers
    {
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler)
        {
            RegisterCommandHandler(controlType, command, executedRoutedEventHandler, null);
        }

        /// <summary>
        /// Without a CanExecute handler the command is always available.
        /// </summary>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler)
        {
            CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler));
        }
    }
}
