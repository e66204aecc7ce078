/*
 * Represents one group of element instances in a browsing tree, such as a keyword, person, folder,
 * date or rating group, and exposes the commands a view binds to. Its GroupMapping supplies both
 * the member items, which are recomputed on each GroupItems access, and the navigation and
 * selection logic that the commands forward to. Navigation runs through the dispatcher in two
 * steps, so GroupNavigated is raised only after the mapping has navigated. Drops either tag all of
 * this group's items with a dragged keyword or person group, or tag dropped folder items with this
 * group's own key.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;

#endregion

namespace Telranix.MediaExpert.Browser
{
	/// <summary>
	/// Represents a grouping and categorization of <see cref="ElementInstance"/>.
	/// </summary>
	public sealed class MediaGroup : DependencyObject
	{
		public MediaGroup(GroupMapping groupMapping)
		{
			GroupMapping = groupMapping;

			NavigateCommand = new RelayCommand(HandleNavigateCommandExecuted);
			SelectGroupCommand = new RelayCommand(HandleSelectGroupCommandExecuted);
			OpenCollapseGroupCommand = new RelayCommand(HandleOpenCollapseGroupCommandExecuted);
			ApplyTagCommand = new RelayCommand(HandleDropTagCommandExecuted);

			// Copies the mapping's thumbnail value once at construction; later changes on the
			// mapping are not followed.
			SetValue(DisplayInfo.ThumbnailProperty, groupMapping.GetValue(DisplayInfo.ThumbnailProperty));
		}

		/// <summary>
		/// Represents the handler for the navigate command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private void HandleNavigateCommandExecuted(object parameter)
		{
			// The view is pointed at this mapping before navigation is queued.
			GroupMapping.MediaView.GroupMapping = GroupMapping;

			Action dispatcherAction = () =>
			{
				GroupMapping.Navigate(this);

				Action action = () =>
				{
					var handler = GroupNavigated;
					if (handler != null) handler(this, EventArgs.Empty);
				};
				// Posted after Navigate returns, so anything Navigate queued at Loaded or higher
				// priority runs before listeners hear of the navigation.
				Dispatcher.BeginInvoke(DispatcherPriority.Loaded, action);
			};

			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, dispatcherAction);
		}

		private void HandleSelectGroupCommandExecuted(object parameter)
		{
			GroupMapping.SelectGroup(this);
		}

		private void HandleOpenCollapseGroupCommandExecuted(object parameter)
		{
			IsCollapsed = !IsCollapsed;
		}


		public override string ToString()
		{
			return "Key=" + Key;
		}

		private void HandleDropTagCommandExecuted(object parameter)
		{
			var dragEventArgs = (DragEventArgs)parameter;
			var data = dragEventArgs.Data;
			var formats = data.GetFormats(false);
			// Every offered format is checked, so one drop can be handled by both branches.
			foreach (var format in formats)
			{
				// Format names are compared without regard to case.
				if (String.Compare(format, "MediaGroup", true) == 0)
				{
					if (GroupItems.IsNullOrEmpty())
					{
						// Leaves the whole loop, so an empty group also skips any folder-instance
						// format that follows.
						break;
					}

					var treeGroup = (MediaGroup)data.GetData("MediaGroup");
					if (treeGroup.GroupMapping is KeywordGroupMapping)
					{
						var isShiftKeyDown = (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
						Helper.ApplyKeyword(GroupItems, (KeywordTag)treeGroup.Key, isShiftKeyDown);
					}
					else if (treeGroup.GroupMapping is PersonGroupMapping)
					{
						var isShiftKeyDown = (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
						Helper.ApplyPerson(GroupItems, (PersonTag)treeGroup.Key, isShiftKeyDown);
					}
				}
				else if (String.Compare(format, "FolderElementInstances", true) == 0)
				{
					var instance =
						data.GetData(format)
							as IEnumerable<ElementInstance>;
					var isShiftKeyDown = (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0;
					// Data that is not a sequence of element instances is ignored; only keyword or
					// person groups apply their Key to it.
					if (instance != null)
					{
						if (IsKeywordGroupMapping)
						{
							Helper.ApplyKeyword(instance, (KeywordTag)Key, isShiftKeyDown);
						}
						else if (IsPersonGroupMapping)
						{
							Helper.ApplyPerson(instance, (PersonTag)Key, isShiftKeyDown);
						}
					}
				}
			}
		}

		#region Properties

		public ICommand ApplyGroupCommand { get; internal set; }

		public ICommand ApplyTagCommand { get; private set; }

		public GroupMapping GroupMapping { get; private set; }

		/// <summary>
		/// Queried from the mapping on each access rather than stored, so repeated reads can cost a
		/// fresh lookup.
		/// </summary>
		public IEnumerable<ElementInstance> GroupItems
		{
			get { return GroupMapping.GetElementInstances(this); 
			}
		}

		public bool IsCollapsed
		{
			get { return (bool)GetValue(IsCollapsedProperty); }
			set { SetValue(IsCollapsedProperty, value); }
		}

		public bool IsFolderGroupMapping
		{
			get { return GroupMapping is FolderGroupMapping; }
		}

		public bool IsKeywordGroupMapping
		{
			get { return GroupMapping is KeywordGroupMapping; }
		}

		public bool IsPersonGroupMapping
		{
			get { return GroupMapping is PersonGroupMapping; }
		}

		public object Key { get; set; }

		public int MediaCount { get; set; }

		public MediaSource MediaSource { get; internal set; }

		public ICommand NavigateCommand { get; private set; }

		public ICommand OpenCollapseGroupCommand { get; private set; }

		public ICommand RemoveGroupCommand { get; internal set; }

		public ICommand SelectGroupCommand { get; private set; }

		#endregion

		#region Events

		public event EventHandler GroupNavigated;

		#endregion

		#region Public fields

		public static readonly DependencyProperty IsCollapsedProperty =
			DependencyProperty.Register("IsCollapsed",
				typeof(bool), typeof(MediaGroup), new UIPropertyMetadata(false));

		#endregion
	}
}
