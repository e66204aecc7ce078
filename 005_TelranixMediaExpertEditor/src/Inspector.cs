/*
 * Inspectors act on an element when Inspect forwards InspectionArgs to OnInspect. The
 * feather-binding inspector keeps an element's decorator in the Targets of the element's current
 * BindableObject only while the inspection is wiring.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    public sealed class AddFeatherBindingInspector : Inspector
    {
        protected override void OnInspect(InspectionArgs e)
        {
            DecoratorBase fxDecorator = e.Element.Decorator;
            // Elements without a decorator are left untouched.
            if (fxDecorator == null) return;

            Telranix.MediaExpert.Editor.PropertySystem.BindableObject obj = Telranix.MediaExpert.Editor.PropertySystem.BindableObject.GetCurrent(e.Element);
            // Removes first, so wiring again does not add the decorator a second time, and
            // unwiring simply leaves it out.
            obj.Targets.Remove(fxDecorator);
            if (e.IsWiring)
            {
                obj.Targets.Add(fxDecorator);
            }
        }
    }

    public abstract class Inspector : DependencyObject
    {
        protected abstract void OnInspect(InspectionArgs e);

        internal void Inspect(InspectionArgs e)
        {
            this.OnInspect(e);
        }
    }
}
