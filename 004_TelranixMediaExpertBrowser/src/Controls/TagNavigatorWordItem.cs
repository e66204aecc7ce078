/*
 * A leaf node that wraps one media group. Navigation is forwarded to the group's own command, and
 * the edit command flips IsTagEditMode. Renaming goes through KeywordTagService, but only for
 * keyword mappings and non-blank names. Dropping data onto the item applies the dragged group's
 * keyword to this group's items, and holding Alt during the drop selects replace mode. The
 * commands are stored in dependency properties so templates can bind to them.
 */
using System.Windows;
using System.Windows.Input;

using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TagNavigatorWordItem : NavigatorItem
    {
        public new static readonly DependencyProperty IsTagStamperSelectedProperty =
            DependencyProperty.Register("IsTagStamperSelected", typeof (bool), typeof (TagNavigatorWordItem),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty IsTagEditModeProperty =
            DependencyProperty.Register("IsTagEditMode", typeof (bool), typeof (TagNavigatorWordItem),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty EditTagCommandProperty =
            DependencyProperty.Register("EditTagCommand", typeof (ICommand), typeof (TagNavigatorWordItem),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty RenameTagCommandProperty =
            DependencyProperty.Register("RenameTagCommand", typeof (ICommand), typeof (TagNavigatorWordItem),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty ApplyTagCommandProperty =
            DependencyProperty.Register("ApplyTagCommand", typeof (ICommand), typeof (TagNavigatorWordItem),
                                        new UIPropertyMetadata());

        public TagNavigatorWordItem(MediaGroup mediaGroup, TagNavigator tagNavigator)
        {
            MediaGroup = mediaGroup;
            TagNavigator = tagNavigator;
            // Edit mode starts off; HandleEditTagCommand toggles it.
            IsTagEditMode = false;

            NavigateCommand = new RelayCommand(HandleNavigateCommand);
            EditTagCommand = new RelayCommand(HandleEditTagCommand);
            RenameTagCommand = new RelayCommand(HandleRenameTagCommand);
            ApplyTagCommand = new RelayCommand(HandleApplyTagCommand);
        }
        public bool IsTagStamperSelected
        {
            get { return (bool)GetValue(IsTagStamperSelectedProperty); }
            set { SetValue(IsTagStamperSelectedProperty, value); }
        }
        public bool IsTagEditMode
        {
            get { return (bool) GetValue(IsTagEditModeProperty); }
            set { SetValue(IsTagEditModeProperty, value); }
        }

        public ICommand EditTagCommand
        {
            get { return (ICommand) GetValue(EditTagCommandProperty); }
            set { SetValue(EditTagCommandProperty, value); }
        }

        public ICommand RenameTagCommand
        {
            get { return (ICommand) GetValue(RenameTagCommandProperty); }
            set { SetValue(RenameTagCommandProperty, value); }
        }

        public MediaGroup MediaGroup { get; private set; }

        public ICommand NavigateCommand { get; private set; }

        public TagNavigator TagNavigator { get; private set; }

        public ICommand ApplyTagCommand
        {
            get { return (ICommand) GetValue(ApplyTagCommandProperty); }
            set { SetValue(ApplyTagCommandProperty, value); }
        }

        private void HandleNavigateCommand(object obj)
        {
            MediaGroup.NavigateCommand.Execute(obj);
        }

        private void HandleEditTagCommand(object obj)
        {
            IsTagEditMode = !IsTagEditMode;
        }

        /// <summary>
        /// The parameter must be a string, and the group's mapping must be a KeywordGroupMapping.
        /// The name is trimmed, so "  Beach " becomes "Beach", and a name that is blank after
        /// trimming is ignored.
        /// </summary>
        private void HandleRenameTagCommand(object obj)
        {
            var word = obj as string;

            if (!(MediaGroup.GroupMapping is KeywordGroupMapping) || word == null)
            {
                return;
            }

            word = word.Trim();

            if (word.Length == 0)
            {
                return;
            }

            var keyword = MediaGroup.Key as KeywordTag;

            KeywordTagService.Current.RenameKeyword(keyword, word);
        }

        /// <summary>
        /// Expects the drop's DragEventArgs as the parameter and returns early if there is no
        /// group, no event data or no payload.
        /// </summary>
        private void HandleApplyTagCommand(object obj)
        {
            if (MediaGroup == null)
            {
                return;
            }

            var args = obj as DragEventArgs;

            if (args == null)
            {
                return;
            }

            var data = args.Data;

            if (data == null)
            {
                return;
            }

            // Only natively stored formats are listed, without conversions.
            var formats = data.GetFormats(false);

            // The loop stops after the first format, so only that format's data is examined. The
            // tag stays null unless that data is a MediaGroup whose key is a KeywordTag.
            foreach (var format in formats)
            {
                KeywordTag tag = null;

                var mediaGroup = data.GetData(format) as MediaGroup;

                if (mediaGroup != null)
                {
                    tag = mediaGroup.Key as KeywordTag;
                }

                // Holding Alt during the drop selects replace mode for ApplyKeyword.
                var isReplaceMode = ((args.KeyStates & DragDropKeyStates.AltKey) != 0);

                Helper.ApplyKeyword(MediaGroup.GroupItems, tag, isReplaceMode);

                break;
            }
        }
    }
}
