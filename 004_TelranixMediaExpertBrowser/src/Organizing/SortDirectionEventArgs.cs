/*
 * Event data carrying one ListSortDirection, set by the constructor and changeable later through
 * its public setter.
 */
using System;
using System.ComponentModel;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public class SortDirectionEventArgs : EventArgs
    {
        public SortDirectionEventArgs(ListSortDirection sortDirection)
        {
            SortDirection = sortDirection;
        }

        public ListSortDirection SortDirection { get; set; }
    }
}
