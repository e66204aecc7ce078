using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Telranix.MediaExpert.Browser.Base
{
    /// <summary>
    /// An observable collection of Observables that itself is an observable on the change events of it's members
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObsCollectionNotifyOnChildChanged<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ObsCollectionNotifyOnChildChanged()
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items"></param>
        public ObsCollectionNotifyOnChildChanged(IEnumerable<T> items) : base(items)
        {

            // The base constructor copies the items without raising CollectionChanged, so they
            // must be hooked here.
            Subscribe(Items);
        }

        protected override void ClearItems()
        {
            // Must run before the base clear. The Reset notice that follows carries no OldItems,
            // so the cleared members could not be unhooked in OnCollectionChanged.
            Unsubscribe(Items);
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Unhook before hooking. On a Move the same item is in both lists, so it still ends up
            // with exactly one handler.
            Unsubscribe(e.OldItems);
            Subscribe(e.NewItems);
            base.OnCollectionChanged(e);
        }

        #region private
        
        /// <summary>
        /// The member's change is re-raised as the collection's own PropertyChanged with the
        /// member's property name. Listeners cannot tell which member changed.
        /// </summary>
        private void OnElementOnPropertyChanged(object item, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }

        /// <summary>
        /// Activates the hook to the elements of the collection PropertyChanged event
        /// </summary>
        /// <param name="iList"></param>
        private void Subscribe(IEnumerable iList)
        {
            if (iList == null) return;

            // Members must be non-null. An item held twice is hooked twice, so its changes are
            // raised twice.
            foreach (T element in iList)
            {
                element.PropertyChanged += OnElementOnPropertyChanged;
            }
        }

        /// <summary>
        /// De-activates the hook to the elements of the collection PropertyChanged event
        /// </summary>
        /// <param name="iList"></param>
        private void Unsubscribe(IEnumerable iList)
        {
            if (iList == null) return;

            foreach (T element in iList)
            {
                element.PropertyChanged -= OnElementOnPropertyChanged;
            }
        }
        #endregion
    }
}
