/*
 * Wraps one Media record as a WPF DependencyObject so views can bind to its metadata, and turns
 * user actions into pending work on that Media. The constructor links the two objects both ways
 * and copies Media's values into dependency properties through RefreshFromMedia. Delete, Load,
 * Rename and Rotate each store an action-args object in Media.Actions and enqueue the Media on the
 * source's InspectorQueue for processing elsewhere. Delete, Load and Rotate use
 * Interlocked.CompareExchange on those slots, so calls from several threads fold into one pending
 * action. Drop handling applies dates, keywords, persons or ratings to this item together with the
 * current selection.
 */
#region

using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;

#endregion

namespace Telranix.MediaExpert.Browser
{
	/// <summary>
	/// Represents a visual instance of a media.
	/// </summary>
	public sealed class ElementInstance : DependencyObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ElementInstance"/> class.
		/// </summary>
		/// <param name="media">The media.</param>
		/// <exception cref="System.ArgumentNullException">media</exception>
		internal ElementInstance(Media media)
		{
			if (media == null) throw new ArgumentNullException("media");

			// The back-reference is set before RefreshFromMedia so the group mapping updates at
			// the end of that call can reach this instance through its Media.
			media.ElementInstance = this;
			Media = media;

			DropCommand = new RelayCommand(HandleDropCommandExecuted);
			// Only ever selects; executing it on an already selected item does nothing, and it
			// never deselects.
			SelectCommand = new RelayCommand(o =>
			{
				if (IsSelected == false)
				{
					IsSelected = true;
				}
			});

			RefreshFromMedia();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Snapshots the current editable metadata properties into a writeback request for the same
		/// Media, so what is written matches what the view shows at this moment.
		/// </summary>
		public WritebackActionArgs CreateWriteback()
		{
			// ReSharper disable once PossiblyMistakenUseOfParamsMethod
			return new WritebackActionArgs(Media)
			{
				ApplicationName = ApplicationName,
				CameraManufacturer = CameraManufacturer,
				CameraModel = CameraModel,
				Comment = Comment,
				Copyright = Copyright,
				DateTaken = DateTaken,
				Keywords = Keywords,
				PersonPositions = PersonPositions,
				Rating = Rating,
				Subject = Subject,
				Title = Title
			};
		}

		public void Delete()
		{
			// The delete args are stored only when no delete is already pending, so repeated calls
			// enqueue the Media once until that slot is cleared again.
			if (Interlocked.CompareExchange(ref Media.Actions.Delete, new DeleteActionArgs(), null) == null) MediaSource.InspectorQueue.Enqueue(Media);
		}

		
		/// <summary>
		/// Represents the handler for the drop command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private void HandleDropCommandExecuted(object parameter)
		{
			var dragEventArgs = (DragEventArgs)parameter;
			var data = dragEventArgs.Data;
			var mediaView = (MediaView)Application.Current.FindResource("MediaView");
			if (mediaView == null)
			{
				return;
			}

			// Union adds this item to the selection and drops duplicates, so the drop target is
			// included whether or not it was selected.
			var selections = mediaView.SelectedItems.Union(new[] { this });

			// A dragged date is checked first; when present it is applied and no other format is
			// examined.
			if (data.GetFormats().Contains("DateTaken"))
			{
				var date = (DateTime)data.GetData("DateTaken");
				Helper.ApplyDateTaken(selections, date);
				return;
			}

			if (data.GetFormats().Contains("MediaGroup"))
			{
				var treeGroup = (MediaGroup)data.GetData("MediaGroup");
				// Targets come from the selection of the view that owns the dragged group, plus
				// this item.
				var instance = treeGroup.GroupMapping.MediaView.SelectedItems.Union(new[] { this });

				if (treeGroup.GroupMapping is KeywordGroupMapping)
				{
					var isShiftKeyDown = (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
					Helper.ApplyKeyword(instance, (KeywordTag)treeGroup.Key, isShiftKeyDown);
					return;
				}

				if (treeGroup.GroupMapping is PersonGroupMapping)
				{
					var isShiftKeyDown = (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
					Helper.ApplyPerson(instance, (PersonTag)treeGroup.Key, isShiftKeyDown);
					return;
				}

				if (treeGroup.GroupMapping is DateGroupMapping)
				{
					Helper.ApplyDateTaken(instance, (DateTime?)treeGroup.Key);
					return;
				}

				// Mapping types other than keyword, person, date and rating are ignored.
				if (treeGroup.GroupMapping is RatingGroupMapping)
				{
					Helper.ApplyRating(instance, (int)treeGroup.Key);
				}
			}
		}

		/// <summary>
		/// Loads the media using the specified stream and waits for the load to complete.
		/// </summary>
		/// <param name="writeStream">The write stream.</param>
		/// <exception cref="System.ArgumentNullException">writeStream</exception>
		public void Load(MediaCacheStream writeStream)
		{
			if (writeStream == null) throw new ArgumentNullException("writeStream");

			// The event lets this method block until the inspector signals completion through the
			// Completed callback.
			using (var mre = new ManualResetEvent(false))
			{
				var loadActionArgs = new LoadActionArgs
				{
					Completed = () => mre.Set(),
					InputStream = writeStream
				};

				// When the source is absent, or another load is already pending, the method
				// returns at once without loading or waiting.
				if (MediaSource.IsPresent)
				{
					if (Interlocked.CompareExchange(ref Media.Actions.Load, loadActionArgs, null) == null)
					{
						MediaSource.InspectorQueue.Enqueue(Media);
						// Blocks the calling thread until Completed runs; if the queued work never
						// invokes Completed, this call does not return.
						mre.WaitOne();
					}
				}
			}
		}

		/// <summary>
		/// Every dependency property change on this object is re-raised through the public
		/// PropertyChanged event after the base handling.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			
			var handler = PropertyChanged;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Refreshes from the <see cref="Media"/>.
		/// </summary>
		internal void RefreshFromMedia()
		{
			// Non-null only for a FileMediaSource; other sources keep Media.Filepath unchanged.
			var rootPath = (MediaSource as FileMediaSource)?.Root;

			ApplicationName = Media.ApplicationName;
			CameraManufacturer = Media.CameraManufacturer;
			CameraModel = Media.CameraModel;
			Comment = Media.Comment;
			Copyright = Media.Copyright;
			Created = Media.Created;
			DateTaken = Media.DateTaken;
			Filename = Media.Filename;
			// With a root, only the first stored path entry is used, combined with the root into a
			// single-element array.
			Filepath = rootPath == null
				? Media.Filepath
				: new[] { FileHelper.CombineNoChecks(rootPath, Media.Filepath[0]) };
			FileSize = Media.FileSize;
			Keywords = Media.KeywordData.Keywords;
			Modified = Media.Modified;
			PersonPositions = Media.PersonData.PersonPositions;
			PixelHeight = Media.PixelHeight;
			PixelWidth = Media.PixelWidth;
			// Set directly as well because the PixelWidth change callback fires only when the
			// width value actually changes; for example 4000 by 3000 gives "4000x3000".
			Dimension = Media.PixelWidth + "x" + Media.PixelHeight;
			Rating = Media.Rating;
			Subject = Media.Subject;
			Title = Media.Title;

			// Called last, after every property has been copied from Media.
			FolderGroupMapping.UpdateFolderKeys(this);
			PersonGroupMapping.UpdatePersonTags(this);
		}

		/// <summary>
		/// Renames the media to the specified new name.
		/// </summary>
		/// <param name="newName">The new name.</param>
		public void Rename(string newName)
		{
			if (string.IsNullOrEmpty(newName))
				throw new ArgumentNullException("newName");

			// Unlike Delete and Rotate, this overwrites any pending rename, so the last name given
			// wins.
			Media.Actions.Rename = new RenameActionArgs { NewName = newName };
			MediaSource.InspectorQueue.Enqueue(Media);
		}

		/// <summary>
		/// Rotates the media by the specified angle.
		/// </summary>
		/// <param name="angle">The angle.</param>
		public void Rotate(int angle)
		{
			// Cleared by the Completed callback, which runs on the dispatcher at Background
			// priority and leaves the flag true while Media.Actions.Rotate is still non-null.
			IsRotating = true;

			Action dispatcherAction = () => IsRotating = Media.Actions.Rotate != null;
			var newRotateActionArgs = new RotateActionArgs
			{
				Completed = () => Dispatcher.BeginInvoke(DispatcherPriority.Background, dispatcherAction)
			};

			RotateActionArgs oldRotateActionArgs;
			var rotateActionArgs = Media.Actions.Rotate;
			// Lock-free merge: if another thread replaced the pending rotate between the read and
			// the exchange, the loop recomputes from the value it lost to and retries.
			do
			{
				oldRotateActionArgs = rotateActionArgs;

				newRotateActionArgs.Angle = angle;
				if (oldRotateActionArgs != null) newRotateActionArgs.Angle += oldRotateActionArgs.Angle;
				// Angles accumulate modulo 360: a pending 270 plus a new 180 gives 450 % 360 = 90.
				// C# remainder keeps the sign, so -90 with nothing pending stays -90.
				newRotateActionArgs.Angle %= 360;

				rotateActionArgs = Interlocked.CompareExchange(ref Media.Actions.Rotate, newRotateActionArgs, oldRotateActionArgs);
			}
			while (rotateActionArgs != oldRotateActionArgs);
			// Enqueued on every call, including when a rotate was already pending and has only
			// been merged.
			MediaSource.InspectorQueue.Enqueue(Media);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Needs Filepath to hold at least one entry.
			return FileHelper.CombineNoChecks(Filepath[0], Filename);
		}

		#endregion

		#region Properties

		public string ApplicationName
		{
			get { return (string)GetValue(ApplicationNameProperty); }
			private set { SetValue(ApplicationNameProperty, value); }
		}

		public string CameraManufacturer
		{
			get { return (string)GetValue(CameraManufacturerProperty); }
			private set { SetValue(CameraManufacturerProperty, value); }
		}

		public string CameraModel
		{
			get { return (string)GetValue(CameraModelProperty); }
			private set { SetValue(CameraModelProperty, value); }
		}

		/// <summary>
		/// True only when the item is writable, its source is present and can rotate, the media is
		/// not deleted, and, for file sources, the decoder can save this file name.
		/// </summary>
		public bool CanRotate
		{
			get
			{
				var fileMediaSource = MediaSource as FileMediaSource;
				return IsReadOnly == false && MediaSource.IsPresent && MediaSource.CanRotate && Media.SourceData.IsDeleted == false &&
					   (fileMediaSource == null || fileMediaSource.Decoder.CanSave(Filename));
			}
		}

		public DateTime Created
		{
			get { return (DateTime)GetValue(CreatedProperty); }
			private set { SetValue(CreatedProperty, value); }
		}

		public string Comment
		{
			get { return (string)GetValue(CommentProperty); }
			private set { SetValue(CommentProperty, value); }
		}

		public string Copyright
		{
			get { return (string)GetValue(CopyrightProperty); }
			private set { SetValue(CopyrightProperty, value); }
		}

		public DateTime DateTaken
		{
			get { return (DateTime)GetValue(DateTakenProperty); }
			private set { SetValue(DateTakenProperty, value); }
		}

		public string Dimension
		{
			get { return (string)GetValue(DimensionProperty); }
			private set { SetValue(DimensionProperty, value); }
		}

		public ICommand DropCommand { get; private set; }

		/// <summary>
		/// The getter reads a field kept in step by HandleFilenameChanged rather than calling
		/// GetValue.
		/// </summary>
		public string Filename
		{
			get { return _filename; }
			private set { SetValue(FilenameProperty, value); }
		}

		/// <summary>
		/// Caches the new name and derives FileNameWithoutExtension from it, since that property
		/// has no setter of its own.
		/// </summary>
		private static void HandleFilenameChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var elementInstance = (ElementInstance)o;
			elementInstance._filename = (string)e.NewValue;
			o.SetValue(FileNameWithoutExtensionProperty, FileHelper.GetFilenameWithoutExtensionNoChecks(elementInstance._filename));
		}

		/// <summary>
		/// Read-only; its value is set only by the Filename change callback.
		/// </summary>
		public string FileNameWithoutExtension
		{
			get { return (string)GetValue(FileNameWithoutExtensionProperty); }
		}

		public string[] Filepath
		{
			get { return (string[])GetValue(FilepathProperty); }
			private set { SetValue(FilepathProperty, value); }
		}

		/// <summary>
		/// Like Filename, the getter returns a field updated by the change callback.
		/// </summary>
		public long FileSize
		{
			get { return _fileSize; }
			private set { SetValue(FileSizeProperty, value); }
		}

		private static void HandleFileSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var elementInstance = (ElementInstance)o;
			elementInstance._fileSize = (long)e.NewValue;
		}

		public bool HasProgress
		{
			get { return (bool)GetValue(HasProgressProperty); }
			set { SetValue(HasProgressProperty, value); }
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		public long Id
		{
			get { return Media.Id; }
		}

		internal bool IsRemovedForRefresh { get; set; }

		public bool IsRotating
		{
			get { return (bool)GetValue(IsRotatingProperty); }
			set { SetValue(IsRotatingProperty, value); }
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		/// <summary>
		/// Every change of selection, on or off, is reported to the owning MediaSource.
		/// </summary>
		private static void HandleIsSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var elementInstance = (ElementInstance)o;
			elementInstance.Media.MediaSource.OnSelectionChanged(new ElementInstanceSelectionChangedEventArgs(elementInstance));
		}

		public KeywordTag[] Keywords
		{
			get { return (KeywordTag[])GetValue(KeywordsProperty); }
			private set { SetValue(KeywordsProperty, value); }
		}

		public DateTime Modified
		{
			get { return (DateTime)GetValue(ModifiedProperty); }
			private set { SetValue(ModifiedProperty, value); }
		}

		public PersonTagPosition[] PersonPositions
		{
			get { return (PersonTagPosition[])GetValue(PersonPositionsProperty); }
			private set { SetValue(PersonPositionsProperty, value); }
		}

		public int PixelHeight
		{
			get { return (int)GetValue(PixelHeightProperty); }
			private set { SetValue(PixelHeightProperty, value); }
		}

		public int PixelWidth
		{
			get { return (int)GetValue(PixelWidthProperty); }
			private set { SetValue(PixelWidthProperty, value); }
		}

		/// <summary>
		/// Builds the "width x height" text from both current values; it is registered on
		/// PixelWidth only.
		/// </summary>
		private static void HandlePixelWidthHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var pixelWidth = d.GetValue(PixelWidthProperty);
			var pixelHeight = d.GetValue(PixelHeightProperty);

			d.SetValue(DimensionProperty, string.Format("{0}x{1}", pixelWidth, pixelHeight));
		}

		public MediaSource MediaSource
		{
			get { return Media.MediaSource; }
		}

		public int Rating
		{
			get { return (int)GetValue(RatingProperty); }
			private set { SetValue(RatingProperty, value); }
		}

		public ICommand SelectCommand { get; private set; }

		public string Subject
		{
			get { return (string)GetValue(SubjectProperty); }
			private set { SetValue(SubjectProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			private set { SetValue(TitleProperty, value); }
		}

		public BitmapSource Thumbnail
		{
			get { return (BitmapSource)GetValue(ThumbnailProperty); }
			// ReSharper disable once UnusedMember.Global
			internal set { SetValue(ThumbnailProperty, value); }
		}

		#endregion

		#region Internal fields

		/// <summary>
		/// Internal state read and written by other classes in this assembly; the class itself only
		/// declares these.
		/// </summary>
		internal FolderKey[] FolderKeys;
		internal PersonTag[] PersonTags;
		internal bool IsExposedBySource;
		internal readonly Media Media;
		internal int VisibilityCount;

		#endregion

		#region Public fields

		public static readonly DependencyProperty ApplicationNameProperty =
			DependencyProperty.Register("ApplicationName",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty CameraManufacturerProperty =
			DependencyProperty.Register("CameraManufacturer",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty CameraModelProperty =
			DependencyProperty.Register("CameraModel",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty CreatedProperty =
			DependencyProperty.Register("Created",
				typeof(DateTime), typeof(ElementInstance), new UIPropertyMetadata(DateTime.MinValue));

		public static readonly DependencyProperty CommentProperty =
			DependencyProperty.Register("Comment",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty CopyrightProperty =
			DependencyProperty.Register("Copyright",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty DateTakenProperty =
			DependencyProperty.Register("DateTaken",
				typeof(DateTime), typeof(ElementInstance), new UIPropertyMetadata(DateTime.MinValue));

		public static readonly DependencyProperty DimensionProperty =
			DependencyProperty.Register("Dimension",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		/// <summary>
		/// The metadata carries only the change callback, so the default value is null.
		/// </summary>
		public static readonly DependencyProperty FilenameProperty =
			DependencyProperty.Register("Filename",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(HandleFilenameChanged));

		public static readonly DependencyProperty FileNameWithoutExtensionProperty =
			DependencyProperty.Register("FileNameWithoutExtension",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty FilepathProperty =
			DependencyProperty.Register("Filepath",
				typeof(string[]), typeof(ElementInstance), new UIPropertyMetadata(null));

		/// <summary>
		/// The default is written as 0L because a dependency property default has to match the
		/// registered type long; an int 0 would make registration throw.
		/// </summary>
		public static readonly DependencyProperty FileSizeProperty =
			DependencyProperty.Register("FileSize",
				typeof(long), typeof(ElementInstance), new UIPropertyMetadata(0L, HandleFileSizeChanged));

		public static readonly DependencyProperty HasProgressProperty =
			DependencyProperty.Register("HasProgress",
				typeof(bool), typeof(ElementInstance), new UIPropertyMetadata(false));

		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly",
				typeof(bool), typeof(ElementInstance), new UIPropertyMetadata(false));

		public static readonly DependencyProperty IsRotatingProperty =
			DependencyProperty.Register("IsRotating",
				typeof(bool), typeof(ElementInstance), new UIPropertyMetadata(false));

		/// <summary>
		/// Shares the Selector's IsSelected property, so container selection bindings reach this
		/// item and raise HandleIsSelectedChanged.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			Selector.IsSelectedProperty.AddOwner(
				typeof(ElementInstance), new FrameworkPropertyMetadata(HandleIsSelectedChanged));

		public static readonly DependencyProperty KeywordsProperty =
			DependencyProperty.Register("Keywords",
				typeof(KeywordTag[]), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty ModifiedProperty =
			DependencyProperty.Register("Modified",
				typeof(DateTime), typeof(ElementInstance), new UIPropertyMetadata(DateTime.MinValue));

		public static readonly DependencyProperty PersonPositionsProperty =
			DependencyProperty.Register("PersonPositions",
				typeof(PersonTagPosition[]), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty PixelHeightProperty =
			DependencyProperty.Register("PixelHeight",
				typeof(int), typeof(ElementInstance), new UIPropertyMetadata(0));

		/// <summary>
		/// Only width carries the Dimension callback; RefreshFromMedia assigns Dimension directly
		/// as well.
		/// </summary>
		public static readonly DependencyProperty PixelWidthProperty =
			DependencyProperty.Register("PixelWidth",
				typeof(int), typeof(ElementInstance), new UIPropertyMetadata(0, HandlePixelWidthHeightChanged));

		public static readonly DependencyProperty RatingProperty =
			DependencyProperty.Register("Rating",
				typeof(int), typeof(ElementInstance), new UIPropertyMetadata(0));

		public static readonly DependencyProperty SubjectProperty =
			DependencyProperty.Register("Subject",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title",
				typeof(string), typeof(ElementInstance), new UIPropertyMetadata(null));

		public static readonly DependencyProperty ThumbnailProperty =
			DependencyProperty.Register("Thumbnail",
				typeof(BitmapSource), typeof(ElementInstance), new UIPropertyMetadata(null));

		#endregion

		private string _filename;
		private long _fileSize;

		#region Events

		public event DependencyPropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
