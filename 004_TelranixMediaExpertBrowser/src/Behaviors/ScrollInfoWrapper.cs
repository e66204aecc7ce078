/*
 * Turns every scroll command on a ScrollViewer into a smooth animation by standing in for the
 * viewer's own IScrollInfo. The constructor reads the viewer's non-public ScrollInfo through
 * reflection, places itself between the viewer and its old content, and later installs itself as
 * the viewer's ScrollInfo. Each command runs the real scroll on the inner IScrollInfo only to
 * learn where it would end. It then puts the inner offset back and animates the
 * HorizontalScrollValue or VerticalScrollValue property from the start to that end. The change
 * handlers of those properties write each frame's value to the inner IScrollInfo, which is what
 * moves the content. Dispose undoes the swap and sets _scrollInfo to null, after which every
 * member does nothing or returns a default.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Behaviors
{
	internal sealed class ScrollInfoWrapper : ContentControl, IScrollInfo
	{
#pragma warning disable 1591
		public static readonly DependencyProperty HorizontalScrollValueProperty = DependencyProperty.Register("HorizontalScrollValue", typeof(double), typeof(ScrollInfoWrapper), new UIPropertyMetadata(HandleHorizontalScrollValueChanged));
		public static readonly DependencyProperty VerticalScrollValueProperty = DependencyProperty.Register("VerticalScrollValue", typeof(double), typeof(ScrollInfoWrapper), new UIPropertyMetadata(HandleVerticalScrollValueChanged));
#pragma warning restore 1591
		/// <summary>
		/// When this has a value, the line commands move the offset by that many units instead of
		/// calling the inner LineUp, LineDown, LineLeft or LineRight.
		/// </summary>
		internal double? LineScrollSpeed;
		private readonly ScrollViewer _scrollViewer;

		/// <summary>
		/// Holds the end point of the current or last animation; the offset getters report it, so
		/// the viewer already sees the final position while the animation runs.
		/// </summary>
		private double _horizontalTarget;
		/// <summary>
		/// Set while a command measures its end point, so that the offset getters return the raw
		/// inner offset and don't resync the animated values.
		/// </summary>
		private bool _ignoreChanges;
		private bool _isAnimatingHorizontally;
		private bool _isAnimatingVertically;
		private IScrollInfo _scrollInfo;
		private double _verticalTarget;

		internal ScrollInfoWrapper(ScrollViewer scrollViewer, Duration duration)
		{
			if (scrollViewer == null)
				throw new ArgumentNullException("scrollViewer");

			var scrollInfoProperty = GetScrollInfoProperty();
			_scrollInfo = (IScrollInfo)scrollInfoProperty.GetValue(scrollViewer, null);
			var content = scrollViewer.Content;
			scrollViewer.Content = this;
			Content = content;

			Duration = duration;
			_scrollViewer = scrollViewer;

			// The swap runs later, at Loaded dispatcher priority, so until then the viewer still
			// talks to the inner IScrollInfo directly.
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => scrollInfoProperty.SetValue(scrollViewer, this, null)));
		}

		public bool CanHorizontallyScroll
		{
			get { return _scrollInfo != null && _scrollInfo.CanHorizontallyScroll; }
			set { if (_scrollInfo != null) _scrollInfo.CanHorizontallyScroll = value; }
		}

		public bool CanVerticallyScroll
		{
			get { return _scrollInfo != null && _scrollInfo.CanVerticallyScroll; }
			set { if (_scrollInfo != null) _scrollInfo.CanVerticallyScroll = value; }
		}

		public Duration Duration { get; set; }

		public double ExtentHeight { get { return _scrollInfo == null ? 0 : _scrollInfo.ExtentHeight; } }

		public double ExtentWidth { get { return _scrollInfo == null ? 0 : _scrollInfo.ExtentWidth; } }

		public double HorizontalOffset
		{
			get
			{
				if (_scrollInfo == null)
					return 0;
				var offset = _scrollInfo.HorizontalOffset;
				if (_ignoreChanges)
					return offset;
				// A mismatch means the inner offset moved without this wrapper; the getter adopts
				// that offset as both the scroll value and the target.
				if (offset != HorizontalScrollValue)
				{
					HorizontalScrollValue = offset;
					_horizontalTarget = offset;
				}
				return _horizontalTarget;
			}
		}

		public double HorizontalScrollValue
		{
			get { return (double)GetValue(HorizontalScrollValueProperty); }
			set { SetValue(HorizontalScrollValueProperty, value); }
		}

		public ScrollViewer ScrollOwner
		{
			get { return _scrollInfo == null ? null : _scrollInfo.ScrollOwner; }
			set { if (_scrollInfo != null) _scrollInfo.ScrollOwner = value; }
		}

		public double VerticalScrollValue
		{
			get { return (double)GetValue(VerticalScrollValueProperty); }
			set { SetValue(VerticalScrollValueProperty, value); }
		}

		public double VerticalOffset
		{
			get
			{
				if (_scrollInfo == null)
					return 0;
				var offset = _scrollInfo.VerticalOffset;
				if (_ignoreChanges)
					return offset;
				if (offset != VerticalScrollValue)
				{
					VerticalScrollValue = offset;
					_verticalTarget = offset;
				}
				return _verticalTarget;
			}
		}

		public double ViewportHeight { get { return _scrollInfo == null ? 0 : _scrollInfo.ViewportHeight; } }

		public double ViewportWidth { get { return _scrollInfo == null ? 0 : _scrollInfo.ViewportWidth; } }

		/// <summary>
		/// Sets the target first. If an animation is already running, it starts again from the
		/// current animated value, so a second wheel click midway goes on from where the view is
		/// instead of jumping. DecelerationRatio 1 makes the motion start fast and slow down to a
		/// stop.
		/// </summary>
		private void Animate(double oldValue, double newValue, DependencyProperty property, ref double target, ref bool isAnimating, Action isAnimatingAction)
		{
			target = newValue;

			if (isAnimating)
			{
				isAnimating = false;
				oldValue = (double)GetValue(property);
				BeginAnimation(property, null);
			}

			// Moves of one unit or less are set at once without an animation.
			if (AreClose(oldValue, newValue))
			{
				SetValue(property, newValue);
				return;
			}

			SetValue(property, oldValue);
			var animation = new DoubleAnimation(oldValue,
														 newValue,
														 Duration)
			{
				DecelerationRatio = 1
			};
			// The flag is cleared through a callback because a ref parameter can't be captured by
			// the lambda.
			animation.Completed += (o, e) => isAnimatingAction();
			BeginAnimation(property, animation);
			isAnimating = true;
		}

		/// <summary>
		/// Jumping to the previous target first makes relative commands add up. For example, two
		/// quick PageRight calls from 0 with a viewport of 500 end at 1000, not at 500.
		/// </summary>
		private void AnimateHorizontally(Action scrollAction, bool positionBeforeAction = true)
		{
			// The previous flag is saved and restored in finally, so a nested call or an exception
			// can't leave it set.
			var ignoreChanges = _ignoreChanges;
			try
			{
				var oldValue = _scrollInfo.HorizontalOffset;
				_ignoreChanges = true;
				if (positionBeforeAction)
					_scrollInfo.SetHorizontalOffset(_horizontalTarget);
				scrollAction();
				// Forcing layout makes the inner offset reflect the action before it is read as
				// the end point.
				var scrollContentPresenter = _scrollInfo as ScrollContentPresenter;
				if (scrollContentPresenter != null)
				{
					scrollContentPresenter.UpdateLayout();
				}
				else
				{
					var virtualizingStackPanel = _scrollInfo as VirtualizingStackPanel;
					if (virtualizingStackPanel != null)
					{
						virtualizingStackPanel.UpdateLayout();
					}
				}

				var newValue = _scrollInfo.HorizontalOffset;
				// Puts the inner offset back at the value shown on screen, so the view doesn't
				// jump before the animation starts.
				_scrollInfo.SetHorizontalOffset(HorizontalScrollValue);

				Animate(oldValue,
						  newValue,
						  HorizontalScrollValueProperty,
						  ref _horizontalTarget,
						  ref _isAnimatingHorizontally,
						  () => _isAnimatingHorizontally = false);
			}
			finally
			{
				_ignoreChanges = ignoreChanges;
			}
		}

		private void AnimateVertically(Action scrollAction, bool positionBeforeAction = true)
		{
			var ignoreChanges = _ignoreChanges;
			try
			{
				var oldValue = _scrollInfo.VerticalOffset;
				_ignoreChanges = true;
				if (positionBeforeAction)
					_scrollInfo.SetVerticalOffset(_verticalTarget);
				scrollAction();
				var scrollContentPresenter = _scrollInfo as ScrollContentPresenter;
				if (scrollContentPresenter != null)
				{
					scrollContentPresenter.UpdateLayout();
				}
				else
				{
					var virtualizingStackPanel = _scrollInfo as VirtualizingStackPanel;
					if (virtualizingStackPanel != null)
					{
						virtualizingStackPanel.UpdateLayout();
					}
				}
				
				var newValue = _scrollInfo.VerticalOffset;
				_scrollInfo.SetVerticalOffset(VerticalScrollValue);

				Animate(oldValue,
						  newValue,
						  VerticalScrollValueProperty,
						  ref _verticalTarget,
						  ref _isAnimatingVertically,
						  () => _isAnimatingVertically = false);
			}
			finally
			{
				_ignoreChanges = ignoreChanges;
			}
		}

		/// <summary>
		/// For example, 10 and 10.8 count as close, while 10 and 11.5 don't.
		/// </summary>
		private static bool AreClose(double value1, double value2)
		{
			if (value1 == value2)
				return true;
			var difference = Math.Abs(value1 - value2);
			return difference <= 1;
		}

		/// <summary>
		/// Does nothing on a second call, because _scrollInfo is already null.
		/// </summary>
		public void Dispose()
		{
			if (_scrollInfo == null)
				return;

			// Gives the content back to the viewer before the wrapper lets go of it.
			var content = Content;
			if (content != null)
			{
				Content = null;
				_scrollViewer.Content = content;
			}

			HorizontalScrollValue = HorizontalScrollValue;
			VerticalScrollValue = VerticalScrollValue;

			this.ClearValue(HorizontalScrollValueProperty);
			this.ClearValue(VerticalScrollValueProperty);
			// Puts the original IScrollInfo back on the viewer.
			GetScrollInfoProperty().SetValue(_scrollViewer, _scrollInfo, null);
			_scrollInfo = null;
		}

		/// <summary>
		/// Public and non-public flags are both needed because ScrollViewer's ScrollInfo property
		/// isn't public.
		/// </summary>
		private static PropertyInfo GetScrollInfoProperty()
		{
			return typeof(ScrollViewer).GetProperty("ScrollInfo", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
		}

		public void LineDown()
		{
			if (_scrollInfo == null)
				return;
			// With a speed of 48 and an offset of 100, the end point is 148.
			if (LineScrollSpeed != null)
			{
				var lineScrollSpeed = (double)LineScrollSpeed;
				AnimateVertically(() => _scrollInfo.SetVerticalOffset(_scrollInfo.VerticalOffset + lineScrollSpeed));
			}
			else
				AnimateVertically(_scrollInfo.LineDown);
		}

		public void LineLeft()
		{
			if (_scrollInfo == null)
				return;
			if (LineScrollSpeed != null)
			{
				var lineScrollSpeed = (double)LineScrollSpeed;
				AnimateHorizontally(() => _scrollInfo.SetHorizontalOffset(_scrollInfo.HorizontalOffset - lineScrollSpeed));
			}
			else
				AnimateHorizontally(_scrollInfo.LineLeft);
		}

		public void LineRight()
		{
			if (_scrollInfo == null)
				return;
			if (LineScrollSpeed != null)
			{
				var lineScrollSpeed = (double)LineScrollSpeed;
				AnimateHorizontally(() => _scrollInfo.SetHorizontalOffset(_scrollInfo.HorizontalOffset + lineScrollSpeed));
			}
			else
				AnimateHorizontally(_scrollInfo.LineRight);
		}

		public void LineUp()
		{
			if (_scrollInfo == null)
				return;
			if (LineScrollSpeed != null)
			{
				var lineScrollSpeed = (double)LineScrollSpeed;
				AnimateVertically(() => _scrollInfo.SetVerticalOffset(_scrollInfo.VerticalOffset - lineScrollSpeed));
			}
			else
				AnimateVertically(_scrollInfo.LineUp);
		}

		/// <summary>
		/// Passes through without any animation.
		/// </summary>
		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			return _scrollInfo == null ? rectangle : _scrollInfo.MakeVisible(visual, rectangle);
		}

		public void MouseWheelDown()
		{
			if (_scrollInfo != null)
				AnimateVertically(_scrollInfo.MouseWheelDown);
		}

		public void MouseWheelLeft()
		{
			if (_scrollInfo != null)
				AnimateHorizontally(_scrollInfo.MouseWheelLeft);
		}

		public void MouseWheelRight()
		{
			if (_scrollInfo != null)
				AnimateHorizontally(_scrollInfo.MouseWheelRight);
		}

		public void MouseWheelUp()
		{
			if (_scrollInfo != null)
				AnimateVertically(_scrollInfo.MouseWheelUp);
		}

		public void PageDown()
		{
			if (_scrollInfo != null)
				AnimateVertically(_scrollInfo.PageDown);
		}

		public void PageLeft()
		{
			if (_scrollInfo != null)
				AnimateHorizontally(_scrollInfo.PageLeft);
		}

		public void PageRight()
		{
			if (_scrollInfo != null)
				AnimateHorizontally(_scrollInfo.PageRight);
		}

		public void PageUp()
		{
			if (_scrollInfo != null)
				AnimateVertically(_scrollInfo.PageUp);
		}

		/// <summary>
		/// Passes false because an absolute offset doesn't depend on where a pending animation
		/// would end.
		/// </summary>
		public void SetHorizontalOffset(double offset)
		{
			if (_scrollInfo != null)
				AnimateHorizontally(() => _scrollInfo.SetHorizontalOffset(offset), false);
		}

		public void SetVerticalOffset(double offset)
		{
			if (_scrollInfo != null)
				AnimateVertically(() => _scrollInfo.SetVerticalOffset(offset), false);
		}

		/// <summary>
		/// Runs on every animation frame and moves the inner IScrollInfo to the animated value;
		/// this is what actually scrolls the content.
		/// </summary>
		private static void HandleHorizontalScrollValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var scrollInfoWrapper = (ScrollInfoWrapper)o;
			if (scrollInfoWrapper._scrollInfo != null)
				scrollInfoWrapper._scrollInfo.SetHorizontalOffset((double)e.NewValue);
		}

		private static void HandleVerticalScrollValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var scrollInfoWrapper = (ScrollInfoWrapper)o;
			if (scrollInfoWrapper._scrollInfo != null)
				scrollInfoWrapper._scrollInfo.SetVerticalOffset((double)e.NewValue);
		}
	}
}
