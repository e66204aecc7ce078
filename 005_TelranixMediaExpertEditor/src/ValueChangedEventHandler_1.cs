namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Handles value changes.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value.
    /// </typeparam>
    /// <param name="sender">
    /// The value provider.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
}
