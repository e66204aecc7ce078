/*
 * Debounces changes to a shape's geometry, size and feather level and rebuilds the feather mask on
 * a background thread. Every property change restarts a 50 ms background-priority timer. Its tick
 * disposes any running FeatherMaskWorker and, when the geometry is non-empty and the size
 * positive, starts a new one. The worker runs Feather.Apply on its own STA thread with its own
 * dispatcher and posts the bitmap back to the dispatcher that created it, where RenderedBitmap is
 * set and Completed raised.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

// ReSharper disable RedundantArgumentDefaultValue
// ReSharper disable RedundantNameQualifier

namespace Telranix.MediaExpert.Editor.Effects
{
	sealed class FeatherElement : DependencyObject
	{
		public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
			"Geometry",
			typeof(Geometry),
			typeof(FeatherElement),
			new UIPropertyMetadata(HandlePropertyChangedChanged));

		public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
			"Height",
			typeof(double),
			typeof(FeatherElement),
			new UIPropertyMetadata(HandlePropertyChangedChanged));

		public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
			"Level",
			typeof(double),
			typeof(FeatherElement),
			new UIPropertyMetadata(HandlePropertyChangedChanged));

		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
			"Width",
			typeof(double),
			typeof(FeatherElement),
			new UIPropertyMetadata(HandlePropertyChangedChanged));

		readonly DispatcherTimer _timer;
		FeatherMaskWorker _worker;

		internal FeatherElement()
		{
			_timer = new DispatcherTimer(DispatcherPriority.Background) {Interval = TimeSpan.FromMilliseconds(50)};
			_timer.Tick += HandleTick;
		}

		public Geometry Geometry
		{
			get { return (Geometry) GetValue(GeometryProperty); }
			set { SetValue(GeometryProperty, value); }
		}

		public double Height
		{
			get { return (double) GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}

		public double Level
		{
			get { return (double) GetValue(LevelProperty); }
			set { SetValue(LevelProperty, value); }
		}

		public BitmapSource RenderedBitmap { get; private set; }

		public double Width
		{
			get { return (double) GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		public event EventHandler Completed;

		/// <summary>
		/// Stopping before starting resets the interval, so a burst of changes, such as a resize,
		/// triggers one render 50 ms after the last change.
		/// </summary>
		static void HandlePropertyChangedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var element = (FeatherElement) o;
			element._timer.Stop();
			element._timer.Start();
		}

		void HandleTick(object sender, EventArgs e)
		{
			_timer.Stop();
			if (_worker != null)
			{
				_worker.Dispose();
				_worker = null;
			}
			var geometry = Geometry;
			// Returning here raises no Completed, so RenderedBitmap keeps its last mask.
			if ((geometry == null) || geometry.IsEmpty() || (Width <= 0) || (Height <= 0))
			{
				return;
			}

			_worker = new FeatherMaskWorker(geometry, Level, Width, Height, HandleWorkerCompleted);
		}

		/// <summary>
		/// Runs on the creating thread; b is null when the level is zero or less or the render
		/// bitmap couldn't be created.
		/// </summary>
		void HandleWorkerCompleted(BitmapSource b)
		{
			RenderedBitmap = b;
			if (Completed != null)
			{
				Completed(this, EventArgs.Empty);
			}
		}

		sealed class FeatherMaskWorker : DispatcherObject, IDisposable
		{
			readonly CancellationTokenSource _cancellation;
			readonly Action<BitmapSource> _completed;
			readonly Geometry _geometry;
			readonly double _height;
			readonly double _level;
			readonly Thread _thread;
			readonly double _width;
			bool _isDisposed;
			BitmapSource _source;

			internal FeatherMaskWorker(Geometry geometry, double level, double width, double height, Action<BitmapSource> completed)
			{
				// An unfrozen Freezable can be used only on the thread that created it, so the
				// worker gets a frozen copy.
				if (!geometry.IsFrozen)
				{
					geometry = geometry.CloneCurrentValue();
					geometry.Freeze();
				}

				_cancellation = new CancellationTokenSource();
				_completed = completed;
				_geometry = geometry;
				_height = height;
				_level = level;
				_width = width;

				_thread = new Thread(Dispatch)
				{
					IsBackground = true,
					Priority = ThreadPriority.BelowNormal
				};
				// WPF rendering objects, such as the Path built in Apply, require an STA thread.
				_thread.SetApartmentState(ApartmentState.STA);
				_thread.Start();
			}

			/// <summary>
			/// Dispatcher here is the creating thread's, inherited from DispatcherObject, while
			/// Shutdown stops the worker's own loop. _isDisposed is checked again on the creating
			/// thread, so a worker disposed before the callback runs doesn't report.
			/// </summary>
			void Complete()
			{
				var result = _source;
				Action a = () =>
				{
					if (!_isDisposed)
					{
						_completed(result);
					}
				};
				Dispatcher.BeginInvoke(DispatcherPriority.Background, a);
				Shutdown();
			}

			void Dispatch()
			{
				Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action) RenderNextFrame);
				Dispatcher.Run();
			}

			/// <summary>
			/// Only signals: the token makes Apply stop early, and the worker thread shuts its
			/// dispatcher down at its next step.
			/// </summary>
			public void Dispose()
			{
				_cancellation.Cancel();
				_isDisposed = true;
			}

			void RenderNextFrame()
			{
				if (_isDisposed)
				{
					Shutdown();
					return;
				}

				_source = Feather.Apply(_geometry, _width, _height, _level, false, _cancellation.Token);
				Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action) Complete);
			}

			void Shutdown()
			{
				_source = null;
				Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Loaded);
			}
		}
	}
}
