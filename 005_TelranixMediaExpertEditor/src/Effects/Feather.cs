/*
 * Feathers the edge of a decorated element's shape by masking its input with alpha that fades from
 * transparent at the outline to opaque a set distance inside. A private FeatherElement watches the
 * shape's geometry, size and FeatherLevel, builds the mask off the UI thread with Apply, and
 * raises Completed. The handler stores the mask and sets it as the opacity mask of the presenter
 * that shows the input. OnRenderAsync reuses the same stored mask to rasterize the output, so
 * until a new mask completes the previous one stays in use.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

// ReSharper disable RedundantArgumentDefaultValue

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class Feather : DecoratorBase
	{
		readonly FastPresenter _fastPresenter;
		readonly FeatherElement _featherElement;
		BitmapSource _renderedMask;

		public Feather()
		{
			_featherElement = new FeatherElement();
			_featherElement.Completed += HandleFeatherCompleted;
			_featherElement.Bind(FeatherElement.LevelProperty, this, FeatherLevelProperty);
			IsMaskInverted = true;
			Mask = new Mask();
			DisplayName = "Feather";
			InternalOutput = _fastPresenter = new FastPresenter();
		}

		internal static BitmapSource Apply(Geometry geometry, double width, double height, double level, bool ignoreOutsideBounds)
		{
			return Apply(geometry, width, height, level, ignoreOutsideBounds, CancellationToken.None);
		}

		internal static BitmapSource Apply(
			Geometry geometry,
			double width,
			double height,
			double level,
			bool ignoreOutsideBounds,
			CancellationToken cancellationToken)
		{
			// An empty geometry is rejected with the same exception as a null one.
			if ((geometry == null) || geometry.IsEmpty())
			{
				throw new ArgumentNullException("geometry");
			}
			// A level of zero or less means no feathering and yields no mask; a level above 1 is
			// clamped to 1.
			if (level <= 0)
			{
				return null;
			}
			if (level > 1)
			{
				level = 1;
			}

			var bitmap = BitmapSourceHelper.CreateRenderBitmap(width, height);
			if (bitmap == null)
			{
				return null;
			}
			var path = new System.Windows.Shapes.Path()
			{
				Data = geometry,
				Fill = Brushes.Black,
				StrokeThickness = 0
			};
			path.EnsureArrangeInfinity();

			// Step 1 - Render the geometry to a bitmap.

			bitmap.Render(path);

			int w = bitmap.PixelWidth;
			int h = bitmap.PixelHeight;
			int bufferLength = w*h;

			var source = new uint[bufferLength];
			var result = new uint[bufferLength];
			// Fade width is half the shorter side scaled by level, rounded up: a 200 by 100 bitmap
			// at level 0.3 gives radius 15 and increment 1/15.
			var radius = (int) Math.Ceiling(Math.Min(w, h)*level/2);
			var increment = 1d/radius;

			bitmap.CopyPixels(source /* pixels */, w*4 /* stride (in bytes) */, 0 /* offset */);

			// Entry i holds only an alpha byte in the top eight bits, i/radius of full opacity, so
			// 0 is transparent and radius is opaque black in premultiplied BGRA.
			var fadeMap = new uint[radius + 1];

			for (int i = 0; i <= radius; ++i)
			{
				fadeMap[i] = (uint) (i*increment*255) << 24;
			}

			// Step 2 - Perform the first pass.

			for (int j = 0; j < h && !cancellationToken.IsCancellationRequested; ++j)
			{
				// Each pixel becomes its distance in pixels to the nearest zero (outside) pixel,
				// capped at radius; the row and column passes together give the city-block
				// distance. Starting at radius rather than 0 treats the bitmap border as inside,
				// so it is not faded.
				uint v = (uint) (ignoreOutsideBounds ? radius : 0);

				for (int i = 0; i < w; ++i)
				{
					if (source[j*w + i] == 0)
					{
						v = 0;
					}
					else if (v < radius)
					{
						// The forward pass caps at radius and later passes only lower values, so
						// every result stays a valid fadeMap index.
						++v;
					}
					result[j*w + i] = v;
				}

				v = (uint) (ignoreOutsideBounds ? radius : 0);

				// Walking back, v grows by one per step and takes any smaller stored value, so
				// each pixel keeps the lesser of its left and right distances.
				for (int i = w - 1; i >= 0; --i)
				{
					++v;

					var q = result[j*w + i];

					if (q > v)
					{
						result[j*w + i] = v;
					}
					else
					{
						v = q;
					}
				}
			}

			// Step 3 - Perform the second pass.

			for (int i = 0; i < w && !cancellationToken.IsCancellationRequested; ++i)
			{
				uint v = (uint) (ignoreOutsideBounds ? radius : 0);

				for (int j = 0; j < h; ++j)
				{
					++v;

					var q = result[j*w + i];

					if (q > v)
					{
						result[j*w + i] = v;
					}
					else
					{
						v = q;
					}
				}

				v = (uint) (ignoreOutsideBounds ? radius : 0);

				for (int j = h - 1; j >= 0; --j)
				{
					++v;

					var q = result[j*w + i];

					if (q > v)
					{
						result[j*w + i] = v;
					}
					else
					{
						v = q;
					}
				}
			}

			// Step 4 - Apply the fade map.

			for (int i = 0; i < bufferLength; ++i)
			{
				result[i] = fadeMap[result[i]];
			}

			// Cancellation stops the passes early, so the partial result is discarded rather than
			// returned.
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			var output = BitmapSource.Create(w, h, 96, 96, PixelFormats.Pbgra32, null, result, w*4);
			// Frozen so the bitmap, built on a worker thread, can be used by the UI thread.
			output.Freeze();
			return output;
		}

		void HandleFeatherCompleted(object sender, EventArgs e)
		{
			_renderedMask = _featherElement.RenderedBitmap;
			_fastPresenter.OpacityMask = _renderedMask == null ? null : new ImageBrush(_renderedMask);
		}

		protected override void OnDecoratedElementChanged(ElementBase oldValue, ElementBase newValue)
		{
			base.OnDecoratedElementChanged(oldValue, newValue);
			if (newValue == null)
			{
				_featherElement.ClearValue(FeatherElement.WidthProperty);
				_featherElement.ClearValue(FeatherElement.HeightProperty);
				_featherElement.ClearValue(FeatherElement.GeometryProperty);
			}
			else
			{
				_featherElement.Bind(FeatherElement.GeometryProperty, newValue, ElementBase.GeometryProperty);
				_featherElement.Bind(FeatherElement.WidthProperty, newValue, FrameworkElement.ActualWidthProperty);
				_featherElement.Bind(FeatherElement.HeightProperty, newValue, FrameworkElement.ActualHeightProperty);
			}
		}

		/// <summary>
		/// Width and Height are also bound in OnDecoratedElementChanged; whichever of the two
		/// callbacks runs last decides whose actual size the mask uses.
		/// </summary>
		protected override void OnInputChanged(FrameworkElement oldValue, FrameworkElement newValue)
		{
			base.OnInputChanged(oldValue, newValue);
			_fastPresenter.Content = newValue;
			if (newValue == null)
			{
				_featherElement.ClearValue(FeatherElement.WidthProperty);
				_featherElement.ClearValue(FeatherElement.HeightProperty);
			}
			else
			{
				_featherElement.Bind(FeatherElement.WidthProperty, newValue, FrameworkElement.ActualWidthProperty);
				_featherElement.Bind(FeatherElement.HeightProperty, newValue, FrameworkElement.ActualHeightProperty);
			}
		}

		protected override void OnRenderAsync(RenderContext context)
		{
			base.OnRenderAsync(context);
			var mask = _renderedMask;
			var input = context.Input;
			var image = new Image
			{
				Source = input,
				OpacityMask = mask == null ? null : new ImageBrush(mask)
			};
			var bitmap = BitmapSourceHelper.Rasterize(image);
			context.RenderEffect(bitmap);
		}

		public static readonly DependencyProperty FeatherLevelProperty = CommonProperties.FeatherLevelProperty.AddOwner(typeof(Feather));

		[PropertyEntry]
		public double FeatherLevel
		{
			get { return (double) GetValue(FeatherLevelProperty); }
			set { SetValue(FeatherLevelProperty, value); }
		}
	}
}
