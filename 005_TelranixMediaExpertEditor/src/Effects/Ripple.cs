using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect creates a water wave pattern over the source image.
    /// </summary>
    public sealed class Ripple : WpfEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ripple"/> class.
        /// </summary>
        public Ripple()
        {
            DisplayInfo.SetDisplayName(this, Resources.RippleDisplayName);

            // The adorner is bound by name. Nothing here checks the string, so it must match the
            // centre-point adorner's key exactly.
            AdornerBindingSet bindings = AdornerBinding.GetBindings(this);
            bindings.Add(new AdornerBinding("RippleEffectCenterPointAdorner"));

            Effect = new RippleEffect();
        }

        /* Manipulation */
        #region Manipulation

        /// <summary>
        /// Executed when the user presses the left mouse button.
        /// </summary>
        /// <param name="e">An instance of <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Catching all exceptions and send them to the CrashCatcher object.")]
        protected internal override void OnMouseLeftButtonDown([NotNull] MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Base handling runs first, then the event is marked handled so it does not route
            // further. The cast assumes Effect is still the RippleEffect set in the constructor;
            // any other type throws InvalidCastException.
            e.Handled = true;
            ((RippleEffect)Effect).Center = GetRelativeCenterPoint(e);
        }

        /// <summary>
        /// Executed when the user moves the mouse device.
        /// </summary>
        /// <param name="e">An instance of <see cref="MouseEventArgs"/> that contains the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Catching all exceptions and send them to the CrashCatcher object.")]
        protected internal override void OnMouseMove([NotNull] MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Moves only drag the centre while the left button is held. Plain hovering returns
            // early and leaves the event unhandled.
            if (e.LeftButton == MouseButtonState.Released)
            {
                return;
            }

            e.Handled = true;
            ((RippleEffect)Effect).Center = GetRelativeCenterPoint(e);
        }

        #endregion
    }
}
