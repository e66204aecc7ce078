using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect rotates pixels using a specified center and an adjustable strength and radius.
    /// </summary>
    public sealed class Swirl : WpfEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Swirl"/> class.
        /// </summary>
        public Swirl()
        {
            DisplayInfo.SetDisplayName(this, Resources.SwirlDisplayName);

            Effect = new SwirlEffect();

            // Only a centre-point handle is bound, and its name must match the adorner's key
            // exactly.
            AdornerBindingSet bindings = AdornerBinding.GetBindings(this);
            bindings.Add(new AdornerBinding("SwirlCenterPointAdorner"));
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
            // further. The cast assumes Effect is still the SwirlEffect set in the constructor;
            // any other type throws InvalidCastException.
            e.Handled = true;
            ((SwirlEffect)Effect).Center = GetRelativeCenterPoint(e);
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
            ((SwirlEffect)Effect).Center = GetRelativeCenterPoint(e);
        }

        #endregion
    }
}
