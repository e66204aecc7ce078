using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents a visual element that displays adorners applied usually to child elements and is used
	/// to advance the clipping behavior of adorners that are positioned beyond the bounds of the adorned
	/// element.
	/// </summary>
	public sealed class AdornerDecorator : Canvas
	{
		/// <summary>
		/// Each decorator owns exactly one layer; adorners are added as children of this canvas.
		/// </summary>
		internal readonly AdornerLayer AdornerLayer;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornerDecorator"/> class.
		/// </summary>
		public AdornerDecorator()
		{
			AdornerLayer = new AdornerLayer(this);
			// Clears the inherited data context so adorner templates do not bind against whatever
			// the decorator sits in.
			DataContext = null;
		}

		/// <summary>
		/// Invoked when the visual parent of the element changes.
		/// </summary>
		/// <param name="oldParent">The old parent element. May be <c>null</c>.</param>
		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			// Adorner positions are computed relative to this parent, which must be a
			// FrameworkElement or the cast throws.
			ParentElement = (FrameworkElement)VisualTreeHelper.GetParent(this);
		}

		internal FrameworkElement ParentElement { get; private set; }
	}
}
