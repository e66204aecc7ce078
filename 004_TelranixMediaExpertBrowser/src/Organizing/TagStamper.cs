/*
 * Collects keyword tags picked from media groups into a stamp collection, writes them onto media
 * items, and shows a small adorner that reflects what is in the stamp. The add, remove and clear
 * commands edit TagStamperCollection. Each change to that collection rebuilds
 * TagsToDisplayInAdorner, which the adorner presents through TagStamperTemplate. Setting IsActive
 * to true creates the adorner over the main window's decorator at the mouse position and binds its
 * count to the collection; setting it to false unbinds and detaches the adorner. Replacing the
 * collection moves the change subscription and the count binding to the new instance.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Properties;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public class TagStamper : DependencyObject
    {
        /// <summary>
        /// Assigning TagStamperCollection here fires its property callback, which subscribes to
        /// changes before any tag can be added.
        /// </summary>
        public TagStamper()
        {

            TagStamperCollection = new ObservableCollection<KeywordTag>();

            // Starts with the same placeholder the change handler shows whenever the collection is
            // empty, so an adorner opened before any edit is consistent.
            TagsToDisplayInAdorner = new ObservableCollection<string> {Resources.RemoveTags};

            AddTagInCollectionCommand = new RelayCommand(HandleAddTagInCollectionCommand);
            ApplyTagsCommand = new RelayCommand(HandleApplyTagsCommand);
            RemoveTagInCollectionCommand = new RelayCommand(HandleRemoveTagInCollectionCommand);
            RemoveAllTagInCollectionCommand = new RelayCommand(HandleRemoveAllTagInCollectionCommand);
        }

        /// <summary>
        /// Expects a MediaGroup whose Key is a KeywordTag. A null key is ignored, and a tag already
        /// in the collection is not added twice.
        /// </summary>
        private void HandleAddTagInCollectionCommand(object obj)
        {
            object tag = ((MediaGroup)obj).Key;
            if (tag == null)
                return;
            var mediaTag = (KeywordTag)tag;

            if (!TagStamperCollection.Contains(mediaTag))
                TagStamperCollection.Add(mediaTag);
        }

        /// <summary>
        /// Merges the stamped tags into the item's keywords and writes them back; an empty stamp
        /// clears the item's keywords instead. Example: keywords {a, b} with stamp {b, c} give
        /// Except {c}, then Union {a, b, c}. A stamp of {b} leaves nothing new, so the method
        /// returns with no writeback.
        /// </summary>
        private void HandleApplyTagsCommand(object obj)
        {
            ElementInstance media = ((MediaItem)obj).ElementInstance;
            if (media == null)
                return;

            KeywordTag[] tagsToAdd = TagStamperCollection.ToArray();
            if (tagsToAdd.Length == 0)
            {
                Helper.ClearKeywords(media);
                return;
            }

            // When the item has no keywords yet, the stamp is written as it stands.
            if (media.Keywords != null)
            {
                tagsToAdd = tagsToAdd.Except(media.Keywords).ToArray();
                if (tagsToAdd.Length == 0)
                    return;

                tagsToAdd = media.Keywords.Union(tagsToAdd).ToArray();
            }

            // Keywords must be set between CreateWriteback and Complete, which sends the change.
            WritebackActionArgs writeback = media.CreateWriteback();
            writeback.Keywords = tagsToAdd;
            writeback.Complete();
        }

        private void HandleRemoveTagInCollectionCommand(object obj)
        {
            object tag = ((MediaGroup)obj).Key;
            if (tag == null)
                return;

            TagStamperCollection.Remove((KeywordTag)tag);
        }

        /// <summary>
        /// Clear raises a change on the old collection, so the display falls back to the
        /// placeholder. Assigning a new instance then runs the property callback, which
        /// unsubscribes from the old collection and subscribes to the new one.
        /// </summary>
        private void HandleRemoveAllTagInCollectionCommand(object obj)
        {
            TagStamperCollection.Clear();
            TagStamperCollection = new ObservableCollection<KeywordTag>();
        }

        public ICommand AddTagInCollectionCommand { get; private set; }
        public ICommand ApplyTagsCommand { get; private set; }
        public ICommand RemoveTagInCollectionCommand { get; private set; }
        public ICommand RemoveAllTagInCollectionCommand { get; private set; }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(TagStamper), new UIPropertyMetadata(false, HandleIsActiveChanged));

        /// <summary>
        /// Builds the adorner only when none exists, so setting true twice still leaves one
        /// adorner. It needs an element named AdornerDecorator in the main window; without that
        /// element nothing is shown.
        /// </summary>
        private static void HandleIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tagStamper = (TagStamper)d;

            if ((bool)e.NewValue)
            {
                if (tagStamper.TagStamperAdorner == null)
                {
                    Window window = Application.Current.MainWindow;

                    var adornerDecorator = window.FindName("AdornerDecorator") as AdornerDecorator;
                    if (adornerDecorator != null)
                    {
                        // Taken relative to the adorned decorator before being used as the adorner's
                        // starting offset.
                        Point initialPosition = Mouse.GetPosition(adornerDecorator);
                        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(adornerDecorator);

                        tagStamper.TagStamperAdorner = new TagStamperAdorner(adornerDecorator, adornerLayer, tagStamper.TagsToDisplayInAdorner, tagStamper.TagStamperTemplate, initialPosition);
                        // Makes TagsCount follow the stamp collection's Count. This is the same
                        // property the adorner's constructor bound to its display list.
                        tagStamper.TagStamperAdorner.Bind(TagStamperAdorner.TagsCountProperty, tagStamper.TagStamperCollection, "Count", BindingMode.OneWay);
                    }
                }
            }
            else
            {
                if (tagStamper.TagStamperAdorner != null)
                {
                    // The binding is cleared before detaching so the removed adorner no longer
                    // tracks the collection.
                    BindingOperations.ClearBinding(tagStamper.TagStamperAdorner, TagStamperAdorner.TagsCountProperty);
                    tagStamper.TagStamperAdorner.Detach();
                    tagStamper.TagStamperAdorner = null;
                }
            }
        }

        public TagStamperAdorner TagStamperAdorner
        {
            get { return (TagStamperAdorner)GetValue(TagStamperAdornerProperty); }
            set { SetValue(TagStamperAdornerProperty, value); }
        }

        public static readonly DependencyProperty TagStamperAdornerProperty =
            DependencyProperty.Register("TagStamperAdorner", typeof(TagStamperAdorner), typeof(TagStamper), new UIPropertyMetadata(null));

        public DataTemplate TagStamperTemplate
        {
            get { return (DataTemplate)GetValue(TagStamperTemplateProperty); }
            set { SetValue(TagStamperTemplateProperty, value); }
        }

        public static readonly DependencyProperty TagStamperTemplateProperty =
            DependencyProperty.Register("TagStamperTemplate", typeof(DataTemplate), typeof(TagStamper), new UIPropertyMetadata());

        public ObservableCollection<string> TagsToDisplayInAdorner
        {
            get { return (ObservableCollection<string>)GetValue(TagsToDisplayInAdornerProperty); }
            private set { SetValue(TagsToDisplayInAdornerProperty, value); }
        }

        public static readonly DependencyProperty TagsToDisplayInAdornerProperty =
            DependencyProperty.Register("TagsToDisplayInAdorner", typeof(ObservableCollection<string>), typeof(TagStamper), new UIPropertyMetadata());

        public ObservableCollection<KeywordTag> TagStamperCollection
        {
            get { return (ObservableCollection<KeywordTag>)GetValue(TagStamperCollectionProperty); }
            set { SetValue(TagStamperCollectionProperty, value); }
        }

        public static readonly DependencyProperty TagStamperCollectionProperty =
            DependencyProperty.Register("TagStamperCollection", typeof(ObservableCollection<KeywordTag>), typeof(TagStamper), new UIPropertyMetadata(OnTagStamperCollectionChanged));

        /// <summary>
        /// Keeps the CollectionChanged subscription and the adorner's count binding on whichever
        /// collection is current. A null old value or a null new value skips that half of the work.
        /// </summary>
        private static void OnTagStamperCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tagStamper = (TagStamper)d;

            var oldTagStamperCollection = e.OldValue as ObservableCollection<KeywordTag>;
            var newTagStamperCollection = e.NewValue as ObservableCollection<KeywordTag>;
            if (oldTagStamperCollection != null)
            {
                oldTagStamperCollection.CollectionChanged -= tagStamper.OnTagStamperCollectionChanged;
                if (tagStamper.TagStamperAdorner != null)
                    BindingOperations.ClearBinding(tagStamper.TagStamperAdorner, TagStamperAdorner.TagsCountProperty);
            }

            if (newTagStamperCollection != null)
            {
                newTagStamperCollection.CollectionChanged += tagStamper.OnTagStamperCollectionChanged;
                if (tagStamper.TagStamperAdorner != null)
                    tagStamper.TagStamperAdorner.Bind(TagStamperAdorner.TagsCountProperty, tagStamper.TagStamperCollection, "Count", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// Rebuilds the display list on every change: the last four tags, newest first, or the
        /// placeholder when the collection is empty. Example: [a, b, c, d, e] shows e, d, c, b.
        /// </summary>
        private void OnTagStamperCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            TagsToDisplayInAdorner.Clear();

            if (TagStamperCollection.Count > 0)
            {
                foreach (KeywordTag word in TagStamperCollection.Reverse().Take(4))
                {
                    TagsToDisplayInAdorner.Add(word.Word);
                }
            }
            else
            {
                TagsToDisplayInAdorner.Add(Resources.RemoveTags);
            }
        }
    }
}
