/*
 * A root element that clips its children to its own width and height and makes its empty area
 * hit-testable with a transparent background. Changing its padding shifts every child by the
 * change in the left and top insets. It can also cache a rasterized bitmap of itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
	public sealed class Mask : RootElement
    {
		internal void ChangePadding(Thickness newPadding)
		{
			if (this.Padding == newPadding)
			{
				return;
			}

			// Only the left and top changes move children. For example, changing Padding from
			// (10,5,0,0) to (15,5,20,0) shifts each child 5 right. A change to only the right or
			// bottom inset updates Padding and returns.
			double deltaX = newPadding.Left - this.Padding.Left;
			double deltaY = newPadding.Top - this.Padding.Top;
			this.Padding = newPadding;

			if (deltaX == 0 && deltaY == 0)
			{
				return;
			}

			ElementCollection children = this.Children;

			if (children == null)
			{
				return;
			}

			for (int index = children.Count - 1; index > -1; --index)
			{
				ElementBase child = children[index];
				Transform transform = child.RenderTransform;
				// Appends the translation to any existing transform and replaces it with a new
				// frozen MatrixTransform.
				Matrix matrix = transform == null ? Matrix.Identity : transform.Value;

				matrix.Translate(deltaX, deltaY);

				MatrixTransform matrixTransform = new MatrixTransform(matrix);
				matrixTransform.Freeze();
				child.RenderTransform = matrixTransform;
			}
		}

		/// <summary>
		/// Invoked when the value of the <c>Children</c> property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnChildrenChanged(ElementCollection oldValue, ElementCollection newValue)
		{
			if (newValue == null)
			{
				return;
			}

			// Assumes the children's Output is a Panel. Binding its Width and Height to this
			// element's Output keeps the clip area matching the mask.
			Panel childrenOutput = (Panel)newValue.Output;
			childrenOutput.ClipToBounds = true;
			childrenOutput.Background = Brushes.Transparent;

			FrameworkElement output = this.Output;
			childrenOutput.Bind(FrameworkElement.WidthProperty, output, FrameworkElement.WidthProperty, BindingMode.Default);
			childrenOutput.Bind(FrameworkElement.HeightProperty, output, FrameworkElement.HeightProperty, BindingMode.Default);
		}

		internal void RasterizeMask()
		{
			// Rasterizes only once, at 96 DPI; later calls keep the cached image while
			// RasterizedImage is set.
			if (this.RasterizedImage != null)
			{
				return;
			}

			BitmapSource source = BitmapSourceHelper.Rasterize(this, null, 96d, 96d, null);
			this.RasterizedImage = source == null ? null : new BitmapCached(source);
		}
		
		public Thickness Padding
		{
			get;
			set;
		}
	}
}
