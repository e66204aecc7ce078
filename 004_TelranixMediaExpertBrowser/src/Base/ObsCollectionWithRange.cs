/*
 * Gives an ObservableCollection an AddRange and a RemoveRange that each raise one Reset collection
 * change instead of one event per item. Both set a suspension flag, change the items through the
 * base class members, then call ResumeCollectionChangeNotification, which clears the flag and
 * raises Reset. OnCollectionChanged drops collection events while the flag is set, but it still
 * raises property changes for IsEmpty, ContainOnlyOneItems and ContainMultiplesItems each time, so
 * bindings on them stay current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Telranix.MediaExpert.Browser.Base
{
    /// <summary>
    /// ObservableCollection that extends the base class with the ability to add a range of items.
    /// </summary>
    public class ObsCollectionWithRange<T> : ObservableCollection<T>
    {
        /// <summary>
        /// This is a single flag rather than a counter, so one Resume call ends any number of
        /// Suspend calls.
        /// </summary>
        bool _suspendCollectionChangeNotification;

        public ObsCollectionWithRange(IEnumerable<T> items)
            : this()
        {
            AddRange(items);
        }

        public ObsCollectionWithRange()
            : base()
        {
            _suspendCollectionChangeNotification = false;
        }


        public void AddRange(IEnumerable<T> items)
        {
            this.SuspendCollectionChangeNotification();

            try
            {
                // InsertItem at Count appends the item, and its per-item CollectionChanged is
                // swallowed while the flag is set. Adding three items to an empty collection gives
                // no Add events and one Reset at the end.
                foreach (var i in items)
                    this.InsertItem(this.Count, i);
            }
            finally
            {
                // This runs even when enumerating the items throws, so notifications are turned
                // back on and a Reset still goes out.
                this.ResumeCollectionChangeNotification();
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suspendCollectionChangeNotification)
                base.OnCollectionChanged(e);

            OnPropertyChanged(new PropertyChangedEventArgs("IsEmpty"));
            OnPropertyChanged(new PropertyChangedEventArgs("ContainOnlyOneItems"));
            OnPropertyChanged(new PropertyChangedEventArgs("ContainMultiplesItems"));
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            this.SuspendCollectionChangeNotification();
            try
            {
                // Items that are not in the collection are skipped by Remove, which raises nothing
                // for them.
                foreach (var i in items)
                    this.Remove(i);
            }
            finally
            {
                this.ResumeCollectionChangeNotification();
            }
        }

        public void ResumeCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = false;
            // raise events after the suspend has been cleared
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            // Reset is raised even when nothing changed, for example after AddRange with an empty
            // sequence.
            OnCollectionChanged(args);
        }

        public void SuspendCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = true;
        }

        public bool IsEmpty { get { return this.Count == 0; } }

        public bool ContainOnlyOneItems 
        { 
            get 
            { 
                return Items.Count == 1; 
            } 
        }

        public bool ContainMultiplesItems
        {
            get 
            { 
                return Items.Count >= 2; 
            }
        }
    }
}
