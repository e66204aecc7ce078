/*
 * Lists the media groups of the "RatingGroupMapping" resource in a view sorted by the mapping's
 * own Compare, with this control acting as the comparer. Swapping the mapping moves the
 * sort-direction subscription from the old mapping to the new one, and a direction change
 * re-applies the sort.
 */
using System.Collections;
using System.Windows.Data;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Organizing;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TabRatingNavigator : GroupMappedNavigator, IComparer
    {
        public static RatingNavigator NavigatorChild;

        #region Constructors

        public TabRatingNavigator()
        {
            Helpers.Helper.SetResourceReference(this, GroupMappedNavigator.GroupMappingProperty, "RatingGroupMapping");
        }

        #endregion

        /// <summary>
        /// Both items are cast to MediaGroup, so the view must hold only MediaGroup items or the
        /// sort throws.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            return GroupMapping.Compare((MediaGroup)x, (MediaGroup)y);
        }

        /// <summary>
        /// Assigning CustomSort again, even to the same comparer, makes the view re-sort, which is
        /// how the mapping's new direction takes effect.
        /// </summary>
        void HandleSortDirectionChanged(object sender, SortDirectionEventArgs e)
        {
            if (Items != null)
            {
                Items.CustomSort = this;
            }
        }

        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            if (oldValue != null)
            {
                oldValue.SortDirectionChanged -= HandleSortDirectionChanged;
            }
            if (newValue != null)
            {
                // A new view is built per mapping, so the old mapping's groups stop showing as
                // soon as it is replaced.
                Items = new ListCollectionView(newValue.MediaGroups)
                {
                    CustomSort = this
                };
                newValue.SortDirectionChanged += HandleSortDirectionChanged;
            }
            else
            {
                Items = null;
            }
        }

        protected override void OnIsExpandedChanged(bool isExpanded)
        {
            if (NavigatorChild != null)
            {
                NavigatorChild.IsExpanded = isExpanded;
            }
        }
    }
}
