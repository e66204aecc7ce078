/*
 * Groups media elements by their integer rating. Six fixed groups for ratings 0 through 5 are
 * created once the mapping is initialized and are kept even when empty. Each group can apply its
 * rating to the selection or reset every element in the view that has that rating to 0.
 */
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using System;
using System.Linq;
using System.Windows.Input;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public sealed class RatingGroupMapping : SingleKeyGroupMapping<int>
    {
        public RatingGroupMapping()
            : base(null)
        {
            AutoDeleteEmptyGroup = false;
        }

        private ICommand CreateApplyGroupCommand(int key)
        {
            // The command parameter is ignored; the rating is applied to MediaView.SelectedItems.
            return new RelayCommand(o => Helper.ApplyRating(MediaView.SelectedItems, key));
        }

        private ICommand CreateRemoveGroupCommand(int key)
        {
            Action<object> executeAction = o =>
            {
                // Copies the view first, so the loop walks a fixed list even if the writebacks
                // change the view. Removing group 3 sets every rating-3 element to 0.
                var elements = MediaView.ToList();
                foreach (var element in elements)
                {
                    if (element.Rating == key)
                    {
                        var writeback = element.CreateWriteback();
                        writeback.Rating = 0;
                        writeback.Complete();
                    }
                }
            };
            return new RelayCommand(executeAction);
        }

        protected override MediaGroup OnCreateGroup(int key)
        {
            var group = base.OnCreateGroup(key);
            group.ApplyGroupCommand = CreateApplyGroupCommand(key);
            group.RemoveGroupCommand = CreateRemoveGroupCommand(key);
            return group;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            for (int i = 0; i < 6; i++)
            {
                MediaGroups.AddGroup(OnCreateGroup(i));
            }
        }

        protected override int SelectKey(ElementInstance instance)
        {
            return instance.Rating;
        }
    }
}
