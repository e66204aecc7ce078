/*
 * Lets a user edit keyword tags for a list of media items in a modal dialog and writes the result
 * back to each item. Setting Medias updates the item count and total size, while applying the
 * template or undoing builds one ElementInstanceWithTags per item and then one TagElement per
 * distinct tag. Each TagElement keeps a reference count of how many items carry its tag, so the
 * editor-wide list and the per-item lists must change together. The editor commands work across
 * all items, the per-item commands work on one item, and both paths keep the counts and the
 * editor-wide list in step. Apply writes every item's tags back as keywords and then raises
 * Closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.Documents;
using Telranix.MediaExpert.Print;
using BRAVATRO.Shell.Properties;
using Telranix.MediaExpert.Browser.Organizing;

namespace BRAVATRO.Shell.Browser
{
	/// <summary>
	/// The editor is also its own IComparer, so the view of GlobalTags is sorted through the
	/// Compare method below.
	/// </summary>
	public class MediaTagEditor : Control, IModalDialog, IComparer
	{
		public static readonly DependencyProperty AutoCompleteSourceProperty = DependencyProperty.Register("AutoCompleteSource", typeof(AutoCompleteSource), typeof(MediaTagEditor), new UIPropertyMetadata());

		private static readonly DependencyPropertyKey IsNewTagValidPropertyKey =
			DependencyProperty.RegisterReadOnly("IsNewTagValid", typeof(bool), typeof(MediaTagEditor), new UIPropertyMetadata(false));
	
		public static readonly DependencyProperty IsNewTagValidProperty		= IsNewTagValidPropertyKey.DependencyProperty;

		/// <summary>
		/// Only a new list runs HandleMediaViewChanged; changing the items inside the same list
		/// does not refresh the totals.
		/// </summary>
		public static readonly DependencyProperty MediasProperty			= DependencyProperty.Register("Medias", typeof(List<ElementInstance>), typeof(MediaTagEditor), new UIPropertyMetadata(HandleMediaViewChanged));

		public static readonly DependencyProperty NewTagProperty				= DependencyProperty.Register("NewTag", typeof(string), typeof(MediaTagEditor), new UIPropertyMetadata(HandleNewTagChanged));

		private static readonly DependencyPropertyKey TotalPicturesPropertyKey =
          DependencyProperty.RegisterReadOnly("TotalPictures", typeof(string), typeof(MediaTagEditor), new UIPropertyMetadata()); 
	
		public static readonly DependencyProperty TotalPicturesProperty	= TotalPicturesPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey TotalSizePropertyKey =
          DependencyProperty.RegisterReadOnly("TotalSize", typeof(long), typeof(MediaTagEditor), new UIPropertyMetadata()); 
	
		public static readonly DependencyProperty TotalSizeProperty	= TotalSizePropertyKey.DependencyProperty;

		static MediaTagEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaTagEditor), new FrameworkPropertyMetadata(typeof(MediaTagEditor)));           
		}  

		public MediaTagEditor()
		{
			ElementInstancesWithTags = new ObservableCollection<ElementInstanceWithTags>();
			GlobalTags = new ObservableCollection<TagElement>();

			// Sorting the default view leaves GlobalTags itself in insertion order; only bindings
			// that use the default view see the sorted order.
			var lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(GlobalTags);
			lcv.CustomSort = this;
 
			AddGlobalTagCommand				= new RelayCommand(HandleAddGlobalTagCommand);
			ApplyCommand						= new RelayCommand(HandleApplyCommand);
			CancelCommand						= new RelayCommand(HandleCancelCommand);
			ClearAllTagsCommand				= new RelayCommand(HandleClearAllTagsCommand);
			PropagateGlobalTagCommand		= new RelayCommand(HandlePropagateGlobalTagCommand);
			RemoveGlobalTagCommand			= new RelayCommand(HandleRemoveGlobalTagCommand);
			UndoChangesCommand				= new RelayCommand(HandleUndoChangesCommand);
		}

		public ICommand AddGlobalTagCommand { get; private set; }

		public ICommand ApplyCommand { get; private set; }

		public AutoCompleteSource AutoCompleteSource
		{
			get { return (AutoCompleteSource)GetValue(AutoCompleteSourceProperty); }
			set { SetValue(AutoCompleteSourceProperty, value); }
		}

		public ICommand CancelCommand { get; private set; }
		public ICommand ClearAllTagsCommand { get; private set; }
		public ObservableCollection<ElementInstanceWithTags> ElementInstancesWithTags { get; set; }
		public ObservableCollection<TagElement> GlobalTags { get; set; }

		public bool IsNewTagValid
		{
			get { return (bool)GetValue(IsNewTagValidProperty); }
			private set { SetValue(IsNewTagValidPropertyKey, value); }
		}

		public List<ElementInstance> Medias
		{
			get { return (List<ElementInstance>)GetValue(MediasProperty); }
			set { SetValue(MediasProperty, value); }
		}

		/// <summary>
		/// Sums the sizes of the new media list. For example, three items of 100, 200 and 300 bytes
		/// give a TotalSize of 600, and TotalPictures is built from the count 3. A null list
		/// returns early, so the previous totals stay as they were.
		/// </summary>
		private static void HandleMediaViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mtw				= (MediaTagEditor)d;
			var elementInstances = (List<ElementInstance>)e.NewValue;

			if (elementInstances == null)
				return;

			int totalPictures	= elementInstances.Count;

			long totalSize = 0;
			totalSize			= elementInstances.Aggregate(totalSize, (current, l) => current + l.FileSize);

			mtw.TotalPictures = string.Format(BRAVATRO.Shell.Properties.Resources.PictureFormat, totalPictures);
			mtw.TotalSize		= totalSize;
		}

		public string NewTag
		{
			get { return (string)GetValue(NewTagProperty); }
			set { SetValue(NewTagProperty, value); }
		}

		/// <summary>
		/// The new tag is valid when its trimmed text is not empty and no editor-wide tag matches
		/// it exactly. The match is case-sensitive, so "beach" is accepted when "Beach" already
		/// exists.
		/// </summary>
		private static void HandleNewTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mtw = (MediaTagEditor)d;
			string newValue = e.NewValue as string;
			
			if (newValue != null)
				newValue = newValue.Trim();

			mtw.IsNewTagValid = !string.IsNullOrEmpty(newValue) && !mtw.GlobalTags.Any(te => te.Tag == newValue);
		}

		public ICommand PropagateGlobalTagCommand { get; private set; }
		public ICommand RemoveGlobalTagCommand { get; private set; }

		public string TotalPictures
		{
			get { return (string)GetValue(TotalPicturesProperty); }
			private set { SetValue(TotalPicturesPropertyKey, value); }
		}

		public long TotalSize
		{
			get { return (long)GetValue(TotalSizeProperty); }
			private set { SetValue(TotalSizePropertyKey, value); }
		}

		public ICommand UndoChangesCommand { get; private set; }

		/// <summary>
		/// Adds the tag only to items that lack it and counts each addition. Each increment runs
		/// the ReferenceCount setter, so IsGlobalApplied turns true once every item has the tag.
		/// </summary>
		private void AddTagToAllElementInstance(TagElement tagElement)
		{
			foreach (var elementInstanceWithTags in ElementInstancesWithTags)
			{
				if (elementInstanceWithTags.Tags.Contains(tagElement.Tag)) continue;

				elementInstanceWithTags.Tags.Add(tagElement.Tag);
				tagElement.ReferenceCount++;
			}
		}

		/// <summary>
		/// Rebuilds the editor-wide tags from scratch. New TagElements start at a count of zero, so
		/// after this loop each count equals the number of items that carry that tag.
		/// </summary>
		private void BuildGlobalTags()
		{
			GlobalTags.Clear();

			foreach (var item in ElementInstancesWithTags)
			{
				foreach (string tag in item.Tags)
				{
					var tagElement = EnsureGlobalTag(tag);

					tagElement.ReferenceCount++;
				}
			}
		}

		private void Close()
		{
			if (Closed != null)
			{
				Closed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sorts by ordinal comparison that ignores case. EnsureGlobalTag matches with a
		/// case-sensitive ==, so tags that differ only in case stay separate entries and sort next
		/// to each other.
		/// </summary>
		int IComparer.Compare(object x, object y)
		{
			var tagElement1 = (TagElement)x;
			var tagElement2 = (TagElement)y;

			return StringComparer.OrdinalIgnoreCase.Compare(tagElement1.Tag, tagElement2.Tag);
		}

		/// <summary>
		/// Returns the existing TagElement for an exact match, or creates and adds one with a count
		/// of zero. Callers must raise the count themselves.
		/// </summary>
		public TagElement EnsureGlobalTag(string tag)
		{
			var item = GlobalTags.FirstOrDefault(te => te.Tag == tag);
				
			if (item == null)
			{
				item = new TagElement(this, tag);
				GlobalTags.Add(item);
			}

			return item;
		}

		private void HandleAddGlobalTagCommand(object obj)
		{
			var tagElement = EnsureGlobalTag(NewTag.Trim());
			AddTagToAllElementInstance(tagElement);
			NewTag = null;
		}

		/// <summary>
		/// Writes every item's tags back, including items whose tags did not change. The tag
		/// strings become keyword objects through KeywordTagService, and each writeback is finished
		/// with Complete before the dialog closes.
		/// </summary>
		private void HandleApplyCommand(object obj)
		{
			foreach (var elementInstanceWithTags in ElementInstancesWithTags)
			{
				var elementInstance = elementInstanceWithTags.ElementInstance;

				var tags = elementInstanceWithTags.Tags;

				var writebackActionArgs = elementInstance.CreateWriteback();

				writebackActionArgs.Keywords = 
					KeywordTagService.Current.GetOrCreateKeywords(tags.ToArray());
				
				writebackActionArgs.Complete();
			}

			Close();
		}

		private void HandleCancelCommand(object obj)
		{
			Close();
		}

		/// <summary>
		/// RemoveTagFromAllElementInstance only changes item tag lists and counts, not GlobalTags,
		/// so the loop can enumerate GlobalTags safely and clear it afterwards.
		/// </summary>
		private void HandleClearAllTagsCommand(object obj)
		{
			foreach (var tagElement in GlobalTags)
			{
				RemoveTagFromAllElementInstance(tagElement);
			}

			GlobalTags.Clear();
		}

		private void HandleRemoveGlobalTagCommand(object obj)
		{
			var tagElement = (TagElement)obj;

			if (tagElement == null)
				return;

			RemoveTagFromAllElementInstance(tagElement);

			if (tagElement.ReferenceCount <= 0)
				GlobalTags.Remove(tagElement);
		}

		/// <summary>
		/// Rebuilds everything from Medias, so edits that were not applied are lost.
		/// </summary>
		private void HandleUndoChangesCommand(object obj)
		{
			LoadData();
		}

		/// <summary>
		/// The item tag lists must load first, because BuildGlobalTags derives its entries and
		/// counts from them. If Medias is null, the existing item lists are kept and the global
		/// tags are rebuilt from them.
		/// </summary>
		private void LoadData()
		{
			LoadElementsWithTags();
			BuildGlobalTags();
		}

		private void LoadElementsWithTags()
		{
			if (Medias == null) return;

			ElementInstancesWithTags.Clear();
			
			foreach (var item in Medias)
			{
				var keywordsOfThisItem = item.Keywords ?? new KeywordTag[] { };

				ElementInstancesWithTags.Add(new ElementInstanceWithTags(this, item,
						new ObservableCollection<string>(keywordsOfThisItem.Select(k => k.Word))));
			}
		}

		public override void OnApplyTemplate()
		{
			LoadData();
		}

		/// <summary>
		/// After every item receives the tag, the count equals the item total, so IsGlobalApplied
		/// would already be true. The explicit call below sets it as well.
		/// </summary>
		private void HandlePropagateGlobalTagCommand(object obj)
		{
			var tagElement = (TagElement)obj;

			if (tagElement == null) return;

			AddTagToAllElementInstance(tagElement);
			tagElement.SetIsGlobalApplied(true);
		}

		private void RemoveTagFromAllElementInstance(TagElement tagElement)
		{
			foreach (var elementInstanceWithTags in ElementInstancesWithTags)
			{
				if (!elementInstanceWithTags.Tags.Contains(tagElement.Tag)) continue;

				elementInstanceWithTags.Tags.Remove(tagElement.Tag);
				tagElement.ReferenceCount--;
			}
		}
		
		public event EventHandler Closed;
	}

	/// <summary>
	/// Wraps one media item with an editable, case-insensitively sorted list of tag strings and
	/// keeps the owning editor's TagElement counts in step with that list.
	/// </summary>
	public class ElementInstanceWithTags : DependencyObject
	{
		private readonly MediaTagEditor _mediaTagEditor;

		private static readonly DependencyPropertyKey IsNewTagValidPropertyKey = DependencyProperty.RegisterReadOnly("IsNewTagValid", typeof(bool), typeof(ElementInstanceWithTags), new UIPropertyMetadata(false));

		public static readonly DependencyProperty IsNewTagValidProperty = IsNewTagValidPropertyKey.DependencyProperty;
		
		public static readonly DependencyProperty NewTagProperty = DependencyProperty.Register("NewTag", typeof(string), typeof(ElementInstanceWithTags), new UIPropertyMetadata(HandleNewTagChanged));

		internal ElementInstanceWithTags(MediaTagEditor mediaTagEditor, ElementInstance elementInstance, ObservableCollection<string> tags)
		{
			_mediaTagEditor = mediaTagEditor;

			AddTagCommand				= new RelayCommand(HandleAddTagCommand);
			ClearAllTagsCommand		= new RelayCommand(HandleClearAllTagsCommand);
			RemoveTagCommand			= new RelayCommand(HandleRemoveTagCommand);

			ElementInstance			= elementInstance;
			Tags						= tags;

			var lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(Tags);

			lcv.CustomSort			= StringComparer.OrdinalIgnoreCase;
		}

		public ICommand AddTagCommand { get; private set; }
		public ICommand ClearAllTagsCommand { get; private set; }
		public ElementInstance ElementInstance { get; private set; }

		public bool IsNewTagValid
		{
			get { return (bool)GetValue(IsNewTagValidProperty); }
			private set { SetValue(IsNewTagValidPropertyKey, value); }
		}

		public string NewTag
		{
			get { return (string)GetValue(NewTagProperty); }
			set { SetValue(NewTagProperty, value); }
		}
		
		private static void HandleNewTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var elementInstanceWithTags = (ElementInstanceWithTags)d;
			string newValue					= e.NewValue as string;
			
			if (newValue != null)
				newValue = newValue.Trim();

			// Validity is checked only against this item's own tags, again case-sensitively, so a
			// tag that exists on other items can still be added here.
			elementInstanceWithTags.IsNewTagValid = !string.IsNullOrEmpty(newValue) && !elementInstanceWithTags.Tags.Any(t => t == newValue);
		}

		/// <summary>
		/// Adding a tag raises its editor-wide count by one. A tag that is new to the editor is
		/// created with a count of zero and ends at 1.
		/// </summary>
		private void HandleAddTagCommand(object obj)
		{
			string tag = NewTag.Trim();
			Tags.Add(tag);

			var tagElement = _mediaTagEditor.EnsureGlobalTag(tag);
			tagElement.ReferenceCount++;

			NewTag = null;
		}

		private void HandleClearAllTagsCommand(object obj)
		{
			// Copying to a list first is needed because RemoveTag changes Tags, and changing a
			// collection while enumerating it throws.
			var tags			= Tags.ToList();

			foreach (var item in tags)
			{
				RemoveTag(item);
			}
		}

		private void HandleRemoveTagCommand(object obj)
		{
			var tag = (string)obj;

			if (tag == null)
				return;

			RemoveTag(tag);			
		}

		public ICommand RemoveTagCommand { get; private set; }

		/// <summary>
		/// Lowers the editor-wide count for the tag and drops the TagElement once no item carries
		/// it. The count is lowered even when Tags.Remove found nothing to remove.
		/// </summary>
		private void RemoveTag(string tag)
		{
			Tags.Remove(tag);

			var tagElement = _mediaTagEditor.GlobalTags.FirstOrDefault(te => te.Tag == tag);

			if (tagElement == null) return;

			tagElement.ReferenceCount--;

			if (tagElement.ReferenceCount <= 0)
				_mediaTagEditor.GlobalTags.Remove(tagElement);
		}

		public ObservableCollection<string> Tags { get; private set; }
	}

	/// <summary>
	/// Represents one distinct tag in the editor, holding how many items carry it and whether all
	/// of them do.
	/// </summary>
	public class TagElement : DependencyObject
	{
		private readonly MediaTagEditor _mediaTagEditor;

		private static readonly DependencyPropertyKey IsGlobalAppliedPropertyKey =
			DependencyProperty.RegisterReadOnly("IsGlobalApplied", typeof(bool), typeof(TagElement), new UIPropertyMetadata(false));
	
		public static readonly DependencyProperty IsGlobalAppliedProperty = IsGlobalAppliedPropertyKey.DependencyProperty;

		private int _referenceCount;

		public TagElement(MediaTagEditor mediaTagEditor, string tag)
		{
			_mediaTagEditor = mediaTagEditor;
			Tag = tag;
		}

		internal void SetIsGlobalApplied(bool value)
		{
			IsGlobalApplied = value;
		}

		public bool IsGlobalApplied
		{
			get { return (bool)GetValue(IsGlobalAppliedProperty); }
			private set { SetValue(IsGlobalAppliedPropertyKey, value); }
		}

		/// <summary>
		/// Each assignment recomputes IsGlobalApplied against the current item count. For example,
		/// with 3 items a count of 2 gives false and a count of 3 gives true.
		/// </summary>
		public int ReferenceCount
		{
			get { return _referenceCount; }
			set
			{
				_referenceCount = value;

				IsGlobalApplied = _mediaTagEditor != null
										&& _referenceCount == _mediaTagEditor.ElementInstancesWithTags.Count;
			}
		}

		public string Tag { get; private set; }
	}
}
