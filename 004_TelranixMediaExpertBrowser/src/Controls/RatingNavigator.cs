/*
 * Shows the rating mapping's media groups through a view sorted by that mapping's own Compare.
 * GroupMapping is bound to the RatingGroupMapping resource. Each time it changes, the Items view
 * is rebuilt over the new MediaGroups and the SortDirectionChanged subscription moves to the new
 * mapping.
 */
namespace Telranix.MediaExpert.Browser.Controls
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Data;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Organizing;

    /// <summary>
    /// Group navigator specialized in photo rates.
    /// </summary>
    public class RatingNavigator : GroupMappedNavigator, IComparer
    {
        #region Constructors

        /// <summary>
        /// Builds a new <see cref="RatingNavigator"/>.
        /// </summary>
        public RatingNavigator()
        {
            TabRatingNavigator.NavigatorChild = this;
            Helper.SetResourceReference(this, GroupMappingProperty, "RatingGroupMapping");
        }

        #endregion

        #region Methods

        int IComparer.Compare(object x, object y)
        {
            // Both items must be MediaGroup instances, and the mapping decides the order.
            return GroupMapping.Compare((MediaGroup) x, (MediaGroup) y);
        }

        #endregion
        
        #region EventHandling

        private void HandleSortDirectionChanged(object sender, SortDirectionEventArgs e)
        {
            // Assigning the same comparer again makes the view re-sort with the new direction.
            Items.CustomSort = this;
        }

        /// <summary>
        /// Called when <see cref="GroupMappedNavigator.GroupMapping"/> has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            if (oldValue != null)
            {
                oldValue.SortDirectionChanged -= HandleSortDirectionChanged;
            }

            if (newValue != null)
            {
                // Setting Items runs OnItemsChanged, which moves the collection-changed hook to
                // the new view.
                Items = new ListCollectionView(newValue.MediaGroups) { CustomSort = this };
                newValue.SortDirectionChanged += HandleSortDirectionChanged;
            }
            else
            {
                // A null mapping leaves no items to show.
                Items = null;
            }
        }

        #endregion
    }
}
