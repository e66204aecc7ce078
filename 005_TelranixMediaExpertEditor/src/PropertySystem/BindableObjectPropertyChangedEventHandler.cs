namespace Telranix.MediaExpert.Editor.PropertySystem
{
    /// <summary>
    /// Handles a bindable object's property change notification.
    /// </summary>
    /// <param name="bindableObject">
    /// The object whose property has changed.
    /// </param>
    /// <param name="e">
    /// The arguments describing the event.
    /// </param>
    public delegate void BindableObjectPropertyChangedEventHandler(
        BindableObject bindableObject, BindableObjectPropertyChangedEventArgs e);
}
