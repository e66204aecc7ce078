using System.Windows;
using Telranix.MediaExpert.Editor.Behaviors;

namespace Telranix.MediaExpert.Editor.Behaviors
{
	/// <summary>
	/// Describes a behavior indicating that an element is selected.
	/// </summary>
	[StyleTypedProperty(Property = "AdornerStyle", StyleTargetType = typeof(ElementSelectedAdorner))]
	public class ElementSelectedBehavior
		: AdornedBehavior<FrameworkElement, ElementSelectedAdorner>
	{
		/// <summary>
		/// Called when a adorner should be displayed.
		/// </summary>
		/// <returns>Returns the visible adorner for the behavior of type <see cref="Adorner" />.</returns>
		protected override ElementSelectedAdorner OnRequestAdorner()
		{
			// Setting the Adorner property here applies AdornerStyle right away; ShowAdorner
			// assigns the same instance again.
			Adorner = new ElementSelectedAdorner();
			return Adorner;
		}
	}
}
