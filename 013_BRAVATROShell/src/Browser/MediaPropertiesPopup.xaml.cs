using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using BRAVATRO.Shell.Properties;

using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Indexing;
using System.Linq;

namespace BRAVATRO.Shell.Browser
{
    /// <summary>
    /// This class isolate the management of popup. The main interface is the ability to
    /// animate the popup open, closed or hidden.
    /// </summary>    
    public partial class MediaPropertiesPopup: UserControl, IDisposable
    {
        #region Implementation of IDisposable

        ///<summary>
        ///      Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        ///</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internally released managed resources.
        /// </summary>
        /// <param name="disposing">Whether or not we're disposing manage resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // This only unhooks the Closed handler, and there is nothing to do when called with
            // disposing set to false.
            if (!disposing) {
                return;
            }

            if (_parentPopup != null) {
                // Unhooking stops a later close of the popup from committing edits.
                _parentPopup.Closed -= HandleParentPopupClosed;
            }
        }

        #endregion

        #region Event Handling For Parent Popup

        /// <summary>
        /// Handles the event that the parent popup is closed.
        /// </summary>
        /// <param name="sender">Event over which we hook.</param>
        /// <param name="e">Event information.</param>
        private void HandleParentPopupClosed(object sender, EventArgs e)
        {
            // Any close commits the pending edits: Hidden state, LocationChange, or a click
            // outside when StaysOpen is false.
            ApplyNewMetaDataCommand.Execute(null);
        }

        /// <summary>
        /// Hookup the parent popup after the popup is fully created.
        /// </summary>
        private void HookupParentPopup()
        {
            Action creator = () =>
                               {
                                   // PopupAnimation has no effect unless AllowsTransparency is
                                   // true. The Scroll animation restored in LocationChange depends
                                   // on it.
                                   _parentPopup = new Popup {AllowsTransparency = true};
                                   _parentPopup.Closed += HandleParentPopupClosed;
                                   // CreateRootPopup makes this control the popup's child and
                                   // binds the popup's IsOpen, Placement, offsets, StaysOpen and
                                   // placement callback to the same-named properties of this
                                   // control. That is why those properties are re-exposed here
                                   // with AddOwner.
                                   Popup.CreateRootPopup(_parentPopup, this);
                                   OpenPopup();
                               };

            // Creation is posted at Background priority so that it runs after the control has been
            // fully created, as the summary above states. IsOpenChanged returns before this runs,
            // so _parentPopup stays null until the dispatcher reaches it.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, creator);
        }
        #endregion

        private readonly HashSet<KeywordTag> _deletedTags;
        /// <summary>
        /// Parent popup hosted by this user control.
        /// </summary>
        private Popup _parentPopup;
        private readonly CollectionViewSource _tagsColViewSource;

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="CurrentElement">CurrentElement</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentElementProperty = DependencyProperty.Register(
          "CurrentElement",
          typeof(ElementInstance),
          typeof(MediaPropertiesPopup),
          new UIPropertyMetadata() );

        /// <summary>
        /// Reference the popup's placement in the identifier for the <see cref="Popup.Placement">
        /// Placement</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
          Popup.PlacementProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Identifies the <see cref="PlacementTarget">PlacementTarget</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty =
          Popup.PlacementTargetProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Identifies the <see cref="PlacementRectangle">PlacementRectangle</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementRectangleProperty =
          Popup.PlacementRectangleProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Identifies the <see cref="HorizontalOffset">HorizontalOffset</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
          Popup.HorizontalOffsetProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Identifies the <see cref="VerticalOffset">VerticalOffset</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
          Popup.VerticalOffsetProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Identifies the <see cref="StaysOpen">StaysOpen</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty StaysOpenProperty =
          Popup.StaysOpenProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Identifies the <see cref="CustomPopupPlacementCallback">CustomPopupPlacementCallback</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomPopupPlacementCallbackProperty =
          Popup.CustomPopupPlacementCallbackProperty.AddOwner(typeof(MediaPropertiesPopup));

        /// <summary>
        /// Reference the popup's IsOpen property in the <see cref="DependencyProperty"/>
        /// construction for the <see cref="System.Windows.Controls.Primitives.Popup.IsOpen">
        /// IsOpen</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
          Popup.IsOpenProperty.AddOwner( typeof(MediaPropertiesPopup),
              new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsOpenChanged));

        /// <summary>
        /// Identifies the <see cref="State">State</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
          DependencyProperty.Register(
          "State",
          typeof(PopupState),
          typeof(MediaPropertiesPopup),
          new FrameworkPropertyMetadata(PopupState.Normal, StateChanged));

        /// <summary>
        /// Identifies the <see cref="NormalHeight">NormalHeight</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty NormalHeightProperty =
          DependencyProperty.Register(
          "NormalHeight",
          typeof(double),
          typeof(MediaPropertiesPopup),
          new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Identifies the <see cref="NormalWidth">NormalWidth</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty NormalWidthProperty =
          DependencyProperty.Register(
          "NormalWidth",
          typeof(double),
          typeof(MediaPropertiesPopup),
          new FrameworkPropertyMetadata(0.0));

        #endregion

        /// <summary>
        /// Constructor for the <see cref="MediaPropertiesPopup"/>.
        /// </summary>
        public MediaPropertiesPopup()
        {
          // _deletedTags must exist before InitializeComponent, because the tag filter can run
          // while the view source is built. The command properties raise no change notification,
          // so they are assigned before the XAML bindings read them.
          _deletedTags = new HashSet<KeywordTag>();
          AddToDeletedTagsCommand = new RelayCommand(OnAddToDeletedTagsCommand);
          ApplyNewMetaDataCommand = new RelayCommand(OnApplyNewMetaDataCommandExecute);
          InitializeComponent();
          // The resource only exists after InitializeComponent has loaded the XAML.
          _tagsColViewSource = (CollectionViewSource)Resources["tagsViewSource"];
        }

        /// <summary>
        /// Gets or sets the command to be executed to add a tag to the deleted tag list.
        /// </summary>
        public ICommand AddToDeletedTagsCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to be executed to apply new metadata (tag deletions) to the media.
        /// </summary>
        public ICommand ApplyNewMetaDataCommand { get; set; }     

        /// <summary>
        /// Gets or sets the element for which this popup was last opened for.
        /// </summary>
        public ElementInstance CurrentElement
        {
          get { return (ElementInstance)GetValue(CurrentElementProperty); }
          set { SetValue(CurrentElementProperty, value); }
        }

        /// <summary>
        /// Gets and sets the Placement property. This dependency property 
        /// indicates the side of the UIElement that the 
        /// popup will align itself with. 
        /// </summary>
        public PlacementMode Placement {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        /// <summary>
        /// Gets and sets the PlacementTarget property. This dependency property
        /// indicates the element that should be used as a reference for 
        /// deciding where to display the Popup.
        /// When using <see cref="Popup.PlacementTarget">PlacementTarget</see> 
        /// combined with <see cref="Popup.Placement">Placement</see>, the
        /// Popup will be opened either on the Left, Right, Top, Bottom of
        /// thr <see cref="Popup.PlacementTarget">PlacementTarget</see>, or
        /// centered on the element, or on the mouse.
        /// </summary>
        public UIElement PlacementTarget {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        /// <summary>
        /// Gets and sets the PlacementRectangle property. This dependency property
        /// indicates the area that should be used as a reference for 
        /// deciding where to display the Popup.
        /// When using <see cref="Popup.PlacementTarget">PlacementTarget</see> 
        /// combined with <see cref="Popup.Placement">PlacementRectangle</see>, the
        /// Popup will be opened either on the Left, Right, Top, Bottom of
        /// that rectangle, or centered on it, or on the mouse.
        /// </summary>
        public Rect PlacementRectangle {
            get { return (Rect)GetValue(PlacementRectangleProperty); }
            set { SetValue(PlacementRectangleProperty, value); }
        }

        /// <summary>
        /// Gets and sets the HorizontalOffset property. HorizontalOffset
        /// allows additional flexibility in positioning the Popup to 
        /// display in a particular location.
        /// </summary>
        public double HorizontalOffset {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Gets and sets the VerticalOffset property. VerticalOffset
        /// allows additional flexibility in positioning the Popup to
        /// display in a particular location.
        /// </summary>
        public double VerticalOffset {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Gets and sets the StaysOpen property.  This determines
        /// if popup remains open in certain 
        /// instances like using the combobox and losing focus
        /// or clicking outside of the popup.
        /// </summary>
        public bool StaysOpen {
            get { return (bool)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }

        /// <summary>
        /// Gets and sets the CustomPopupPlacementCallback callback.
        /// This callback allows developer to customize where element 
        /// should be placed on the screen after taking into 
        /// consideration the popup elements size, target element and 
        /// target point where popup element should temporarily 
        /// should be placed, offset and the size of the 
        /// container that this popup element will be displayed within.
        /// </summary>
        public CustomPopupPlacementCallback CustomPopupPlacementCallback {
            get { return (CustomPopupPlacementCallback)GetValue(CustomPopupPlacementCallbackProperty); }
            set { SetValue(CustomPopupPlacementCallbackProperty, value); }
        }

        /// <summary>
        /// Gets and sets the popup's IsOpen value.
        /// </summary>
        public bool IsOpen {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Gets and sets the popup's state.
        /// </summary>
        public PopupState State {
            get { return (PopupState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Gets and sets the popup's normal height.
        /// </summary>
        public double NormalHeight {
            get { return (double)GetValue(NormalHeightProperty); }
            set { SetValue(NormalHeightProperty, value); }
        }

        /// <summary>
        /// Gets and sets the popup's normal width.
        /// </summary>
        public double NormalWidth {
            get { return (double)GetValue(NormalWidthProperty); }
            set { SetValue(NormalWidthProperty, value); }
        }

        /// <summary>
        /// Dependency property even handler responsible for managing the IsOpen property
        /// of the parent <see cref="Popup"/>.
        /// </summary>
        /// <param name="element">The dependency property object.</param>
        /// <param name="e">The event arguments for the Dependency Object.</param>
        private static void IsOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var popup = (MediaPropertiesPopup)element;

            // Closing needs nothing here, because the bound popup closes by itself.
            if ((bool)e.NewValue == false)
            {
                return;
            }

            // Only the first open creates the host popup. Later opens reach the existing popup
            // through the IsOpen binding, so they get no fade.
            if (popup._parentPopup != null) {
                return;
            }

            // Opacity starts at 0 because the open storyboard gives only To="1". It fades from
            // whatever the current value is, so this 0 makes it a fade from 0 to 1 over 0.2 s.
            popup.Opacity = 0;
            popup.HookupParentPopup();
        }

        public void LocationChange() {

            if (_parentPopup == null) {
                return;
            }
            // Closing and reopening makes the popup recompute its position. The close raises
            // Closed, so it also commits any pending rating or tag changes through
            // ApplyNewMetaDataCommand.
            IsOpen = false;
            // The reopen is shown without animation, and Scroll is then restored for later opens.
            _parentPopup.PopupAnimation = PopupAnimation.None;
            IsOpen = true;
            _parentPopup.PopupAnimation = PopupAnimation.Scroll;

        }

        private void OnAddToDeletedTagsCommand(object obj) {
            // A parameter that is not a KeywordTag, including null, is ignored. So null never
            // enters the set, and adding the same tag twice has no effect.
            var keywordTag = obj as KeywordTag;
                if (keywordTag == null) {
                    return;
                }
            
            _deletedTags.Add(keywordTag);
            // Refreshing re-runs the filter so the tag disappears from the list at once. The
            // element itself is not changed until ApplyNewMetaDataCommand runs.
            _tagsColViewSource.View.Refresh();
        }
        protected void OnApplyNewMetaDataCommandExecute(object parameter) {

        
            if (CurrentElement == null) {
                return;
            }
            // The selector is bound OneWay, so the user's choice stays in the control and is read
            // here instead of from CurrentElement.
            int ratingSelected = FavoritesControl.Value;

            int actualRating = CurrentElement.Rating;
            // Nothing is written back unless the rating differs or at least one tag was marked for
            // deletion.
            bool applyChanges = ratingSelected != actualRating;
            applyChanges = applyChanges || (_deletedTags.Count > 0);         
            
            if (!applyChanges) {
                return; // nothing to do
            }

            var args = CurrentElement.CreateWriteback();

            // The rating is always written once a writeback happens, even when only tags changed.
            // In that case it equals the current value.
            args.Rating = ratingSelected;
		    var tags = CurrentElement.Keywords;

            // When the element has no keywords, deletions are dropped and only the rating is
            // written.
            if (_deletedTags.Count > 0 && tags != null) {
                var updatedTags = new List<KeywordTag>(tags.Length);
                foreach (var tag in tags) {
                    if (_deletedTags.Contains(tag)) {
                        continue;
                    }
                    updatedTags.Add(tag);
                }
                // Keywords is set only if something was actually removed. For example, with {a, b,
                // c} and deletions {b}, it becomes {a, c}. Deletions that match no current tag
                // leave Keywords unset.
                if (updatedTags.Count != tags.Length) {
                    // Removing every tag writes null, not an empty array.
                    args.Keywords = updatedTags.Count == 0 ? null : updatedTags.ToArray();
                }
            }
                

            
            // Deletions are consumed here, so they are not applied again the next time the popup
            // closes.
            _deletedTags.Clear();
            args.Complete();


        }

        private void OpenPopup()
        {
            var openStoryBoard = FindResource("PopupOpenStoryBoard") as Storyboard;

            if (openStoryBoard == null) {
                return;
            }

            BeginStoryboard(openStoryBoard);
        }

        /// <summary>
        /// Dependency property even handler responsible for managing the State property
        /// of the parent <see cref="Popup"/> and managing the animations accordingly.
        /// </summary>
        /// <param name="element">The dependency property object.</param>
        /// <param name="e">The event arguments for the Dependency Object.</param>
        private static void StateChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var popup = (MediaPropertiesPopup)element;
            var state = (PopupState)e.NewValue;

            switch (state)
            {
                case PopupState.Normal:
                    popup.IsOpen = true;
                    break;
                // Hidden closes the host popup through the IsOpen binding, which commits pending
                // edits. States other than Normal and Hidden leave IsOpen unchanged.
                case PopupState.Hidden:
                    popup.IsOpen = false;
                    break;
                default:
                    break;
            }
        }

        protected void TagsColViewSourceFilter(object sender, FilterEventArgs e) {
            // Items that are not KeywordTag give null here. The set never holds null, so such
            // items are always shown.
            e.Accepted = !_deletedTags.Contains(e.Item as KeywordTag);
        }
    }
}
