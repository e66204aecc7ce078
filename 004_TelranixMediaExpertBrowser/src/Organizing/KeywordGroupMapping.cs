/*
 * Groups media elements by keyword tag and keeps one group per keyword in step with the shared
 * keyword list of KeywordTagService.Current. Elements without keywords map to a single null key,
 * whose group is created at construction. Each group carries two commands. One applies its keyword
 * to dragged or selected elements, and the other removes the keyword through the service. The
 * private comparer orders groups by word and matches keys by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using System.Windows;
using System.Windows.Input;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public sealed class KeywordGroupMapping : MultiKeyGroupMapping<KeywordTag>
    {
        /// <summary>
        /// One-element array holding null, so an element with no keywords still yields one key: the
        /// null key of the untagged group.
        /// </summary>
        private static readonly KeywordTag[] Untagged;

        static KeywordGroupMapping()
        {
            Untagged = new KeywordTag[1];
        }

        public KeywordGroupMapping()
            : this(new KeywordTagComparer())
        {
        }

        private KeywordGroupMapping(KeywordTagComparer comparer)
            : base(comparer)
        {
            GroupComparer = comparer;
            // Groups here come from the keyword list rather than from elements, so they may have
            // no members and are not deleted automatically.
            AutoDeleteEmptyGroup = false;
            ((INotifyCollectionChanged)KeywordTagService.Current.Keywords).CollectionChanged += HandleKeywordsCollectionChanged;
            // Only the untagged group is made at construction; keyword groups are added through
            // the collection-change handler.
            EnsureUntaggedGroup();
        }

        private ICommand CreateApplyGroupCommand(KeywordTag keywordTag)
        {
            return new RelayCommand(o =>
            {
                var dragArgs = (DragEventArgs)o;
                // Holding Alt during the drop sets the applyPermanently flag that
                // Helper.ApplyKeyword receives.
                var applyPermanently = (dragArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
                var dragData = dragArgs.Data;

                // The first data format whose payload is a sequence of ElementInstance is used and
                // ends the command. If no format has one, the keyword goes to the current
                // selection instead.
                foreach (var format in dragData.GetFormats(false))
                {
                    var dragItems = dragData.GetData(format) as IEnumerable<ElementInstance>;
                    if (dragItems != null)
                    {
                        Helper.ApplyKeyword(dragItems, keywordTag, applyPermanently);
                        return;
                    }
                }
                Helper.ApplyKeyword(MediaView.SelectedItems, keywordTag, applyPermanently);
            });
        }

        private ICommand CreateRemoveGroupCommand(KeywordTag keywordTag)
        {
            // The command parameter is ignored; removal goes through KeywordTagService with
            // MediaView passed along.
            return new RelayCommand(o => KeywordTagService.RemoveKeyword(keywordTag, MediaView));
        }

        private void EnsureUntaggedGroup()
        {
            var mediaGroup = OnCreateGroup(null);
            MediaGroups.AddGroup(mediaGroup);
        }

        private void HandleKeywordsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add creates groups for new keywords that lack one, and Remove drops the groups of
            // removed keywords. Reset adds groups for any listed keyword without one and leaves
            // the other groups as they are. Other actions change nothing.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        var newItems = e.NewItems;

                        for (var index = newItems.Count - 1; index > -1; index--)
                        {
                            var keywordTag = (KeywordTag)newItems[index];
                            var mediaGroup = GetGroup(keywordTag);
                            if (mediaGroup == null)
                            {
                                MediaGroups.AddGroup(OnCreateGroup(keywordTag));
                            }
                        }
                    }
                    return;
                case NotifyCollectionChangedAction.Remove:
                    {
                        var oldItems = e.OldItems;

                        for (var index = oldItems.Count - 1; index > -1; index--)
                        {
                            var mediaGroup = GetGroup((KeywordTag)oldItems[index]);
                            if (mediaGroup != null)
                            {
                                MediaGroups.RemoveGroup(mediaGroup);
                            }
                        }
                    }
                    return;
                case NotifyCollectionChangedAction.Reset:
                    {
                        var keywords = KeywordTagService.Current.Keywords;

                        for (var index = keywords.Count - 1; index > -1; index--)
                        {
                            var keywordTag = keywords[index];
                            var mediaGroup = GetGroup(keywordTag);
                            if (mediaGroup == null)
                            {
                                MediaGroups.AddGroup(OnCreateGroup(keywordTag));
                            }
                        }
                    }
                    return;
            }
        }

        protected override MediaGroup OnCreateGroup(KeywordTag key)
        {
            var group = base.OnCreateGroup(key);
            group.ApplyGroupCommand = CreateApplyGroupCommand(key);
            group.RemoveGroupCommand = CreateRemoveGroupCommand(key);
            return group;
        }

        protected override KeywordTag[] SelectKeys(ElementInstance instance)
        {
            // A null Keywords array maps the element to the untagged group's null key.
            return instance.Keywords ?? Untagged;
        }

        /// <summary>
        /// Null sorts before any tag, and other tags sort by Word, ignoring case. Equality is by
        /// reference, so two tag objects with the same word remain distinct keys.
        /// </summary>
        private sealed class KeywordTagComparer : IComparer<KeywordTag>, IEqualityComparer<KeywordTag>
        {
            public int Compare(KeywordTag x, KeywordTag y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                return StringComparer.OrdinalIgnoreCase.Compare(x.Word, y.Word);
            }

            public bool Equals(KeywordTag x, KeywordTag y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(KeywordTag obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
