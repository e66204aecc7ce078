using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Editor.Behaviors
{
	/// <summary>
	/// Represents an adorner that indicates that an element is selected.
	/// </summary>
	public class ElementSelectedAdorner : Adorner
	{
		static ElementSelectedAdorner()
		{
			// Points the default style lookup at this type so themes can give it its own template.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ElementSelectedAdorner),
				new FrameworkPropertyMetadata(typeof(ElementSelectedAdorner)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ElementSelectedAdorner"/> class.
		/// </summary>
		public ElementSelectedAdorner()
		{
		}
	}
}
