/*
 * Runs a subclass's DoWork only after the project items it needs are available locally. When the
 * argument is a single ProjectItem, DoWork runs at once. Otherwise PreProcess splits the shared
 * collection into items already downloaded and items still to download, passes both lists through
 * FilterProjectItems, shows a modal progress pane and starts the downloads. HandleJobCompleted
 * then waits on JobService completions until the pending list is empty, closes the pane and calls
 * DoWork with the saved parameter. Items with no ElementInstance are copied into the cache
 * instead, and CanExecute is re-evaluated whenever the bound collection's view or the media view
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.Properties;
using BRAVATRO.Shell.Controls;


namespace BRAVATRO.Shell.Commands
{
  public abstract class ProjectItemsCommand : BaseCommand
  {
    #region Constants

    /// <summary>
    /// Setting this property, including from the constructor, runs
    /// HandleProjectItemCollectionChanged, which moves the view subscriptions from the old
    /// collection to the new one.
    /// </summary>
    public static readonly DependencyProperty ProjectItemCollectionProperty =
      DependencyProperty.Register("ProjectItemCollection", typeof(ProjectItemCollection),
        typeof(ProjectItemsCommand), new UIPropertyMetadata(HandleProjectItemCollectionChanged));

    #endregion

    #region Fields

    /// <summary>
    /// Items available locally for DoWork: filled by PreProcess, then extended by
    /// PrepareNoneIndexedFiles and by each finished download.
    /// </summary>
    internal List<ProjectItem> DownloadedItems;
    /// <summary>
    /// Items still downloading; HandleJobCompleted moves them to DownloadedItems one at a time and
    /// calls DoWork once this list is empty.
    /// </summary>
    internal List<ProjectItem> ItemsToDownload;

    /// <summary>
    /// Kept because DoWork may run later, from HandleJobCompleted, after the last download
    /// finishes.
    /// </summary>
    private object _parameter;
    private readonly MediaView _mediaView;

    private DownloadUploadNoticePane _noticePane;
    internal JobService JobService;

    internal ICollectionView View;

    #endregion

    #region · Constructors ·

    protected ProjectItemsCommand()
    {
      ProjectItemCollection = ProjectItemCollection.Current;

      if (_mediaView != null)
      {
        return;
      }

      _mediaView = MediaView.Current;
      // A change in the shared media view's presence also re-evaluates CanExecute.
      _mediaView.IsPresentChanged += HandleIsPresentChanged;
    }

    #endregion

    #region Properties

    public ProjectItemCollection ProjectItemCollection
    {
      get { return (ProjectItemCollection) GetValue(ProjectItemCollectionProperty); }
      set { SetValue(ProjectItemCollectionProperty, value); }
    }

    #endregion

    #region · Event handlers ·

    private static void HandleProjectItemCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue == e.OldValue)
      {
        return;
      }

      var command = (ProjectItemsCommand) d;
      var oldCollection = (IEnumerable) e.OldValue;
      var newCollection = (IEnumerable) e.NewValue;

      if (oldCollection != null)
      {
        // GetDefaultView returns the same view object for the same collection, so detaching here
        // undoes the earlier attach.
        ICollectionView view = CollectionViewSource.GetDefaultView(oldCollection);
        view.CurrentChanged -= command.HandleCurrentMediaChanged;
        view.CollectionChanged -= command.HandleCollectionChanged;
      }

      if (newCollection != null)
      {
        ICollectionView collectionView = CollectionViewSource.GetDefaultView(newCollection);
        command.View = collectionView;
        command.View.CurrentChanged += command.HandleCurrentMediaChanged;
        command.View.CollectionChanged += command.HandleCollectionChanged;
      }
      else
      {
        command.InvalidateCommand();
      }
    }

    private void HandleCancelled(object sender, EventArgs e)
    {
      // Detaching first stops later completions from advancing the pane or calling DoWork, so a
      // cancelled run does not reach DoWork by this path.
      _noticePane.Cancelled -= HandleCancelled;
      JobService.JobCompleted -= HandleJobCompleted;
      foreach (ProjectItem projectItem in ItemsToDownload)
      {
        projectItem.CancelDownload();
      }
    }

    private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      InvalidateCommand();
    }

    private void HandleCurrentMediaChanged(object sender, EventArgs e)
    {
      InvalidateCommand();
    }

    private void HandleIsPresentChanged(object sender, EventArgs e)
    {
      InvalidateCommand();
    }

    private void HandleJobCompleted(object sender, JobCompletedEventArgs e)
    {
      ElementInstance item = e.Job.ElementInstance;

      // Completions for elements that match no item in the shared collection are ignored.
      ProjectItem projectItem = ProjectItemCollection.Current.GetProjectItemByElementInstance(item);
      if (projectItem == null)
      {
        return;
      }

      // The Contains check makes a repeated completion for the same item count only once. Example:
      // with three pending items, progress reads 1, 2, then 3, and the third completion empties
      // the list.
      if (ItemsToDownload.Contains(projectItem))
      {
        _noticePane.Progress += 1;

        ItemsToDownload.Remove(projectItem);
        DownloadedItems.Add(projectItem);
      }

      if (ItemsToDownload.Count > 0)
      {
        return;
      }

      // Once nothing is pending, the pane closes and the handler detaches, so later job
      // completions do not call DoWork again; DoWork then runs with the saved parameter.
      _noticePane.Close();

      JobService.JobCompleted -= HandleJobCompleted;
      ProcessBeforeDoWork(_parameter);
    }

    #endregion

    #region · Methods ·

    protected override bool CanExecuteOverride(object parameter)
    {
      // Reads the shared collection directly, so the command is disabled while that collection is
      // empty, whatever collection is bound.
      return base.CanExecuteOverride(parameter) && ProjectItemCollection.Current.Count > 0;
    }

    /// <summary>
    /// Subclasses remove unwanted items in place. It is applied to both download lists and to the
    /// unindexed items; the default keeps every item.
    /// </summary>
    protected virtual void FilterProjectItems(List<ProjectItem> list)
    {
    }

    #endregion

    protected override void OnExecute(object parameter)
    {
      _parameter = parameter;

      // A ProjectItem argument skips the download step. Any other argument, including null, goes
      // through PreProcess.
      if (_parameter != null && _parameter is ProjectItem)
      {
        ProcessBeforeDoWork(_parameter);
      }
      else
      {
        PreProcess();
      }
    }

    public void PreProcess()
    {
      ProjectItemCollection projectItemCollection = ProjectItemCollection.Current;

      // An empty collection skips every download and copy step.
      if (projectItemCollection.Count != 0)
      {
        if (JobService == null)
        {
          JobService = JobService.Current;
        }

        // The casts require these methods to return List<ProjectItem> instances; any other
        // collection type throws InvalidCastException.
        DownloadedItems = (List<ProjectItem>) projectItemCollection.GetDownloadedProjectItems();
        ItemsToDownload = (List<ProjectItem>) projectItemCollection.GetProjectItemsToDownload();

        FilterProjectItems(DownloadedItems);
        FilterProjectItems(ItemsToDownload);


        if (ItemsToDownload.Count > 0)
        {
          _noticePane = new DownloadUploadNoticePane
                          {
                            Message = Resources.LoadingImageInformation,
                            TotalProgress = ItemsToDownload.Count
                          };
          _noticePane.Cancelled += HandleCancelled;
          ModalDialog.ShowModal(_noticePane, true, false);

          // Subscribing before the downloads start lets the completions of the downloads begun
          // below reach HandleJobCompleted.
          JobService.JobCompleted += new EventHandler<JobCompletedEventArgs>(HandleJobCompleted);

          foreach (ProjectItem projectItem in ItemsToDownload)
          {
            projectItem.Download();
          }

          // Unindexed files are copied while the downloads run; DoWork waits for the last download
          // completion.
          PrepareNoneIndexedFiles();
        }
        else
        {
          PrepareNoneIndexedFiles();
          ProcessBeforeDoWork(_parameter);
        }
      }
      else
      {
        ProcessBeforeDoWork(_parameter);
      }
    }

    private void PrepareNoneIndexedFiles()
    {
      JobService.CacheService.EnsureCahePath();

      var projectItemCollection = ProjectItemCollection.Current;
      // Items with no ElementInstance are taken from the shared collection and filtered the same
      // way as the download lists.
      var projectItems = projectItemCollection.Where(i => i.ElementInstance == null).ToList();
      FilterProjectItems(projectItems);

      foreach (var projectItem in projectItems)
      {
        var fileName = projectItem.Filename;

        if (!string.IsNullOrEmpty(fileName))
        {
          var incomeFileExtension = Path.GetExtension(fileName);
          // Each copy gets a new GUID name that keeps the source extension, so a .jpg source
          // becomes <guid>.jpg in the cache path and sources with the same name do not clash.
          var outFileName = Path.Combine(AppEnvironment.CachePath, Guid.NewGuid() + incomeFileExtension);

          // The copy overwrites an existing target. A copy failure throws out of PreProcess before
          // DoWork runs.
          File.Copy(fileName, outFileName, true);
          JobService.CacheService.AddCacheItemFromExistingFile(fileName, outFileName);
          DownloadedItems.Add(projectItem);
        }
      }
    }


    /// <summary>
    /// The single route into DoWork, used by OnExecute, PreProcess and HandleJobCompleted.
    /// </summary>
    private void ProcessBeforeDoWork(object parameter)
    {
      DoWork(parameter);
    }

    internal abstract void DoWork(object parameter);
  }
}
