/*
 * Declares the contracts an auto-complete control works through. A selection adapter exposes the
 * selected item, the items source, selection, commit and cancel events, key handling and an
 * automation peer. A filter-mode enum and delegate types cover item predicates, populate events
 * and property-changing events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telranix.MediaExpert.Browser.Controls.WpfTK
{
	public interface ISelectionAdapter
	{
		object SelectedItem
		{
			get;
			set;
		}

		event SelectionChangedEventHandler SelectionChanged;

		IEnumerable ItemsSource
		{
			get;
			set;
		}

		event RoutedEventHandler Commit;
		event RoutedEventHandler Cancel;

		void HandleKeyDown(KeyEventArgs e);

		AutomationPeer CreateAutomationPeer();
	}

	/// <summary>
	/// Modes combine a match kind (starts with, contains, equals) with case sensitivity and culture
	/// or ordinal comparison; None and Custom stand outside those groups.
	/// </summary>
	public enum AutoCompleteFilterMode
	{
		None,
		StartsWith,
		StartsWithCaseSensitive,
		StartsWithOrdinal,
		StartsWithOrdinalCaseSensitive,
		Contains,
		ContainsCaseSensitive,
		ContainsOrdinal,
		ContainsOrdinalCaseSensitive,
		Equals,
		EqualsCaseSensitive,
		EqualsOrdinal,
		EqualsOrdinalCaseSensitive,
		Custom
	}

	public delegate bool AutoCompleteFilterPredicate<T>(string search, T item);

	public delegate void PopulatedEventHandler(object sender, PopulatedEventArgs e);
	public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);
	public delegate void RoutedPropertyChangingEventHandler<T>(object sender, RoutedPropertyChangingEventArgs<T> e);
}
