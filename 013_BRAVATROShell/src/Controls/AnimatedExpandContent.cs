/*
 * Plays an "introduce" storyboard on a control that sits inside a ListBoxItem or TreeViewItem,
 * delayed by the item's index. It plays only while the main window's active module equals the
 * control's Module. A static counter guarded by LockInstance tracks counted running animations, so
 * WaitForAnimationsToComplete can block until they end; each instance holds at most one unit of
 * it, tracked by _shouldRemove. Loading hooks ActiveModuleChanged, which restarts the storyboard,
 * and unloading removes the storyboard and unhooks. With animation turned off, the storyboard
 * jumps to its end state and is not counted.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telranix.MediaExpert.Editor.Helpers;
using BRAVATRO.Shell.Settings;

namespace BRAVATRO.Shell.Controls
{
  public class AnimatedExpandContent : ContentControl
  {
    /// <summary>
    /// Each thread sees its own value, so setting the flag affects only storyboards started on that
    /// thread.
    /// </summary>
    [ThreadStatic]
    public static bool IsAnimationDisabled;
    public static readonly DependencyProperty FlashStoryboardProperty;
    public static readonly DependencyProperty IntroduceStoryboardProperty;
    public static readonly DependencyProperty ModuleProperty;
    private Storyboard _introduceStoryboard;
    private bool _isLoaded;
    private static readonly object LockInstance;
    private MainWindow _mainWindow;
    /// <summary>
    /// Number of instances whose counted storyboard has not yet completed or been removed; it
    /// changes only under LockInstance.
    /// </summary>
    private static int _runningAnimationCount;
    /// <summary>
    /// True while this instance holds one unit of the counter, so repeated add or completion calls
    /// change the count at most once.
    /// </summary>
    private bool _shouldRemove;

    static AnimatedExpandContent()
    {
      FlashStoryboardProperty = DependencyProperty.Register("FlashStoryboard", typeof (Storyboard),
                                                            typeof (AnimatedExpandContent), new UIPropertyMetadata());
      IntroduceStoryboardProperty = DependencyProperty.Register("IntroduceStoryboard", typeof (Storyboard),
                                                                typeof (AnimatedExpandContent),
                                                                new UIPropertyMetadata());
      // Module defaults to Editor.
      ModuleProperty = DependencyProperty.Register("Module", typeof (ActiveModule), typeof (AnimatedExpandContent),
                                                   new UIPropertyMetadata(ActiveModule.Editor));
      LockInstance = new object();
    }

    public AnimatedExpandContent()
    {
      Loaded += HandleLoaded;
      Unloaded += HandleUnloaded;
    }

    public Storyboard FlashStoryboard
    {
      get { return (Storyboard) GetValue(FlashStoryboardProperty); }
      set { SetValue(FlashStoryboardProperty, value); }
    }

    public Storyboard IntroduceStoryboard
    {
      get { return (Storyboard) GetValue(IntroduceStoryboardProperty); }
      set { SetValue(IntroduceStoryboardProperty, value); }
    }

    public ActiveModule Module
    {
      get { return (ActiveModule) GetValue(ModuleProperty); }
      set { SetValue(ModuleProperty, value); }
    }

    private void AddStoryboard()
    {
      if (_shouldRemove)
      {
        return;
      }
      lock (LockInstance)
      {
        _runningAnimationCount = _runningAnimationCount + 1;
      }
      _shouldRemove = true;
    }

    private void HandleActiveModuleChanged(object sender, EventArgs e)
    {
      if (IsLoaded)
      {
        StartIntroduceStoryboard();
      }
    }

    private void HandleCompleted(object sender, EventArgs e)
    {
      if (!_shouldRemove)
      {
        return;
      }
      lock (LockInstance)
      {
        _runningAnimationCount = _runningAnimationCount - 1;
        if (_runningAnimationCount == 0)
        {
          // Wakes every thread blocked in WaitForAnimationsToComplete once the last counted
          // animation ends.
          Monitor.PulseAll(LockInstance);
        }
      }
      _shouldRemove = false;
    }

    private void HandleLoaded(object sender, RoutedEventArgs e)
    {
      _mainWindow = (MainWindow) Application.Current.MainWindow;
      // Removing the handler before adding it keeps a single subscription if Loaded fires more
      // than once.
      _mainWindow.ActiveModuleChanged -= HandleActiveModuleChanged;
      _mainWindow.ActiveModuleChanged += HandleActiveModuleChanged;
      if (_isLoaded)
      {
        return;
      }
      _isLoaded = true;
      // With animation off, the storyboard starts at once. Otherwise it is queued at Loaded
      // priority, behind the current dispatcher work, and starts only if the control is still
      // loaded by then.
      if (IsAnimationDisabled || !ShellSettingsService.Current.Settings.IsAnimationEnabled)
      {
        StartIntroduceStoryboard();
      }
      else
      {
        Action callback = delegate
                            {
                              if (!IsLoaded)
                              {
                                return;
                              }
                              StartIntroduceStoryboard();
                            };
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, callback);
      }
    }

    private void HandleUnloaded(object sender, RoutedEventArgs e)
    {
      if (!_isLoaded)
      {
        return;
      }
      _isLoaded = false;
      // Releases this instance's unit of the counter so waiters are not held by an unloaded
      // control.
      RemoveStoryboard();
      if (_mainWindow == null)
      {
        return;
      }
      _mainWindow.ActiveModuleChanged -= HandleActiveModuleChanged;
      _mainWindow = null;
    }

    private void RemoveStoryboard()
    {
      if (_introduceStoryboard == null)
      {
        return;
      }
      _introduceStoryboard.Remove(this);
      _introduceStoryboard = null;
      // Called directly to release the counter unit. Its flag check makes any further call for the
      // same run do nothing.
      HandleCompleted(null, null);
    }

    private void StartIntroduceStoryboard()
    {
      // Any earlier run is removed first, so each instance has at most one storyboard.
      RemoveStoryboard();
      if (_mainWindow == null || _mainWindow.ActiveModule != Module || IntroduceStoryboard == null)
      {
        return;
      }
      ListBoxItem listBoxItem = FrameworkElementHelper.FindVisualParent<ListBoxItem>(this);
      TreeViewItem treeViewItem = listBoxItem == null
                                    ? FrameworkElementHelper.FindVisualParent<TreeViewItem>(this)
                                    : null;
      if (listBoxItem == null && treeViewItem == null)
      {
        return;
      }
      DependencyObject item = listBoxItem;
      if (listBoxItem == null)
      {
        item = treeViewItem;
      }
      ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
      if (itemsControl == null)
      {
        return;
      }
      object content = listBoxItem == null ? treeViewItem.Header : listBoxItem.Content;
      // The position of this control's item in its list or tree level; for example, index 2 gives
      // a BeginTime of 200 ms, which puts items 100 ms apart.
      int index = itemsControl.Items.IndexOf(content);
      // A clone is started so that each instance has its own BeginTime and handlers, and the
      // template storyboard is left unchanged.
      _introduceStoryboard = IntroduceStoryboard.Clone();
      _introduceStoryboard.BeginTime = TimeSpan.FromMilliseconds(index*100);
      _introduceStoryboard.Completed += HandleCompleted;
      _introduceStoryboard.RemoveRequested += HandleCompleted;
      // Started as controllable so it can later be removed or skipped to its fill state.
      _introduceStoryboard.Begin(this, Template, true);
      if (IsAnimationDisabled || !ShellSettingsService.Current.Settings.IsAnimationEnabled)
      {
        // Jumps to the final values without counting, so waiters are not held.
        _introduceStoryboard.SkipToFill(this);
      }
      else if (IsLoaded)
      {
        AddStoryboard();
      }
    }

    public static void WaitForAnimationsToComplete()
    {
      // Unlocked fast path for when nothing is running; the count is checked again under the lock
      // before waiting.
      if (_runningAnimationCount == 0)
      {
        return;
      }
      lock (LockInstance)
      {
        if (_runningAnimationCount != 0)
        {
          // Wait releases the lock until PulseAll. HandleCompleted runs from storyboard events on
          // the control's dispatcher, so waiting on that thread would block the very events that
          // end the wait.
          Monitor.Wait(LockInstance);
        }
      }
    }
  }
}
