/*
 * Keeps a sorted, de-duplicated list of suggestion strings built from filter names, keyword words
 * and person names. Changes to the keyword or person collections, to the filter collection, or to
 * any filter's properties all restart one two-second idle timer, so a burst of edits leads to a
 * single rebuild. On the tick the private list is cleared and refilled with its notifications held
 * back, then one Reset tells bound views to read it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Organizing
{
	public sealed class AutoCompleteSource : DependencyObject
	{
		#region "Fields"

		public static readonly DependencyProperty FiltersProperty =
			DependencyProperty.Register("Filters", typeof (FilterSource), typeof (AutoCompleteSource),
				new UIPropertyMetadata(HandleFiltersChanged));

		private readonly KeywordTagService _keywordTagService;
		private readonly Collection _list;
		private readonly PersonTagService _personTagService;
		private readonly DispatcherTimer _timer;

		#endregion

		public AutoCompleteSource()
		{
			// ApplicationIdle priority makes the tick wait until the dispatcher has no more
			// important work; the tick stops the timer itself, so each restart yields at most one
			// rebuild.
			_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle)
			{
				Interval = TimeSpan.FromSeconds(2),
			};
			_timer.Tick += HandleTimerTick;

			_list = new Collection();
			Items = new ReadOnlyObservableCollection<string>(_list);

			_keywordTagService = KeywordTagService.Current;
			_personTagService = PersonTagService.Current;

			((INotifyCollectionChanged) _keywordTagService.Keywords).CollectionChanged += HandleCollectionChanged;
			((INotifyCollectionChanged) _personTagService.Persons).CollectionChanged += HandleCollectionChanged;
		}

		public FilterSource Filters
		{
			get { return (FilterSource) GetValue(FiltersProperty); }
			set { SetValue(FiltersProperty, value); }
		}

		public ReadOnlyObservableCollection<string> Items { get; private set; }


		private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Stop then Start restarts the full interval: changes at 0 s and 1.5 s give one
			// rebuild about 3.5 s in.
			_timer.Stop();
			_timer.Start();
		}

		private void HandleFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			_timer.Stop();
			_timer.Start();
		}

		private static void HandleFiltersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var source = (AutoCompleteSource) o;
			var oldCollection = (FilterSource) e.OldValue;
			var newCollection = (FilterSource) e.NewValue;

			if (oldCollection != null)
			{
				oldCollection.CollectionChanged -= source.HandleCollectionChanged;
				oldCollection.FilterPropertyChanged -= source.HandleFilterPropertyChanged;
			}

			if (newCollection != null)
			{
				newCollection.CollectionChanged += source.HandleCollectionChanged;
				newCollection.FilterPropertyChanged += source.HandleFilterPropertyChanged;
			}

			// The handler ignores its arguments, so nulls are fine; this schedules a rebuild for
			// the new filter set, including when Filters was set to null.
			source.HandleCollectionChanged(null, null);
		}

		private void HandleTimerTick(object sender, EventArgs e)
		{
			_timer.Stop();

			// While IsDefering is set, Clear and each Add raise no events, so bound controls never
			// see the list empty and refill item by item.
			_list.IsDefering = true;
			try
			{
				_list.Clear();

				IEnumerable<string> source = Filters == null ? Enumerable.Empty<string>() : Filters.Select(f => f.Name);
				source = source.Concat((_keywordTagService.Keywords).Select(k => k.Word));
				source = source.Concat((_personTagService.Persons).Select(p => p.Name));

				// Distinct keeps the first spelling seen, and filter names come first in the
				// sequence: a filter "Beach" and a keyword "beach" give the single entry "Beach".
				source = source.Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(s => s, StringComparer.OrdinalIgnoreCase);

				foreach (var key in source)
				{
					_list.Add(key);
				}
			}
			finally
			{
				// In finally, so a failing enumeration still re-enables notifications and the view
				// is told of whatever the list holds.
				_list.IsDefering = false;
				_list.Reset();
			}
		}


		#region "Nested Types"

		private sealed class Collection : ObservableCollection<string>
		{
			internal bool IsDefering;

			protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				if (!IsDefering)
				{
					base.OnCollectionChanged(e);
				}
			}

			protected override void OnPropertyChanged(PropertyChangedEventArgs e)
			{
				if (!IsDefering)
				{
					base.OnPropertyChanged(e);
				}
			}

			internal void Reset()
			{
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				// A null property name signals that every property, such as Count and the indexer,
				// may have changed.
				OnPropertyChanged(new PropertyChangedEventArgs(null));
			}
		}

		#endregion
	}
}
