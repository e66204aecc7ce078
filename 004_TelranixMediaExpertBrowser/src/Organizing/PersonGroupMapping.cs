/*
 * Groups media elements by the people tagged in them and keeps one group per person in step with
 * PersonTagService.Current.Persons. UpdatePersonTags must run on an element first, since
 * SelectKeys only returns the PersonTags array it stored. Each group carries a command that
 * applies its person to dragged or selected elements and another that removes the person through
 * the service. A private comparer orders persons by name and matches them by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using System.Windows;
using System.Windows.Input;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public sealed class PersonGroupMapping : MultiKeyGroupMapping<PersonTag>
    {
        /// <summary>
        /// One-element array holding null, so an element with no person positions still gets one
        /// key: the null key.
        /// </summary>
        private static readonly PersonTag[] Untagged;

        static PersonGroupMapping()
        {
            Untagged = new PersonTag[1];
        }

        public PersonGroupMapping()
            : this(new PersonTagComparer())
        {
        }

        private PersonGroupMapping(PersonTagComparer comparer)
            : base(comparer)
        {
            GroupComparer = comparer;
            // Groups follow the person list and may have no members, so they are not deleted
            // automatically. No null-key group is made here; person groups appear only through the
            // collection-change handler.
            AutoDeleteEmptyGroup = false;
            ((INotifyCollectionChanged)PersonTagService.Current.Persons).CollectionChanged += HandlePersonsCollectionChanged;
        }

        private ICommand CreateApplyGroupCommand(PersonTag personTag)
        {
            return new RelayCommand(o =>
            {
                var dragArgs = (DragEventArgs)o;
                // Holding Alt during the drop sets the applyPermanently flag passed to
                // Helper.ApplyPerson.
                var applyPermanently = (dragArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
                var dragData = dragArgs.Data;

                // The first format whose payload is a sequence of ElementInstance is used and ends
                // the command. Only when no format has one does the person go to
                // MediaView.SelectedItems.
                foreach (var format in dragData.GetFormats(false))
                {
                    var dragItems = dragData.GetData(format) as IEnumerable<ElementInstance>;
                    if (dragItems != null)
                    {
                        Helper.ApplyPerson(dragItems, personTag, applyPermanently);
                        return;
                    }
                }
                Helper.ApplyPerson(MediaView.SelectedItems, personTag, applyPermanently);
            });
        }

        private ICommand CreateRemoveGroupCommand(PersonTag personTag)
        {
            // Ignores the command parameter and hands removal to PersonTagService together with
            // MediaView.
            return new RelayCommand(o => PersonTagService.RemovePerson(personTag, MediaView));
        }

        protected override MediaGroup OnCreateGroup(PersonTag key)
        {
            var group = base.OnCreateGroup(key);
            group.ApplyGroupCommand = CreateApplyGroupCommand(key);
            group.RemoveGroupCommand = CreateRemoveGroupCommand(key);
            return group;
        }

        private void HandlePersonsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Reset create groups for listed persons that lack one, checked with GetGroup
            // so no group is made twice. Remove drops the groups of removed persons. Reset only
            // adds, and other actions do nothing.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        var newItems = e.NewItems;

                        for (var index = newItems.Count - 1; index > -1; index--)
                        {
                            var personTag = (PersonTag)newItems[index];
                            var mediaGroup = GetGroup(personTag);
                            if (mediaGroup == null)
                            {
                                MediaGroups.AddGroup(OnCreateGroup(personTag));
                            }
                        }
                    }
                    return;
                case NotifyCollectionChangedAction.Remove:
                    {
                        var oldItems = e.OldItems;

                        for (var index = oldItems.Count - 1; index > -1; index--)
                        {
                            var mediaGroup = GetGroup((PersonTag)oldItems[index]);
                            if (mediaGroup != null)
                            {
                                MediaGroups.RemoveGroup(mediaGroup);
                            }
                        }
                    }
                    return;
                case NotifyCollectionChangedAction.Reset:
                    {
                        var persons = PersonTagService.Current.Persons;

                        for (var index = persons.Count - 1; index > -1; index--)
                        {
                            var personTag = persons[index];
                            var mediaGroup = GetGroup(personTag);
                            if (mediaGroup == null)
                            {
                                MediaGroups.AddGroup(OnCreateGroup(personTag));
                            }
                        }
                    }
                    return;
            }
        }

        protected override PersonTag[] SelectKeys(ElementInstance instance)
        {
            return instance.PersonTags;
        }

        internal static void UpdatePersonTags(ElementInstance instance)
        {
            var personTags = instance.PersonPositions;
            // A null PersonPositions gives Untagged. Otherwise positions without a Person are
            // skipped and repeats are kept: positions for A, none and A give [A, A]. If no
            // position has a Person, the result is an empty array, not Untagged.
            instance.PersonTags = personTags == null
                ? Untagged
                : personTags.Where(pp => pp.Person != null).Select(pp => pp.Person).ToArray();
        }

        /// <summary>
        /// Null sorts first, and other persons sort by Name, ignoring case. Equality is by
        /// reference, so two PersonTag objects with the same name are separate keys.
        /// </summary>
        private sealed class PersonTagComparer : IComparer<PersonTag>, IEqualityComparer<PersonTag>
        {
            public int Compare(PersonTag x, PersonTag y)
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

                return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
            }

            public bool Equals(PersonTag x, PersonTag y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(PersonTag obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
