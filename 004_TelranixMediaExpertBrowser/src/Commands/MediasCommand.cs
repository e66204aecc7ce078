/*
 * Provides a command base bound to a MediaView. Setting MediaView rewires event subscriptions so
 * that changes of the current item, of media presence and of the selection each invalidate the
 * command. The current item of the view's default collection view is mirrored into CurrentMedia.
 * CanExecuteOverride requires a MediaView with at least one selected item, and derived commands
 * add their own conditions on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Browser.Indexing;


namespace Telranix.MediaExpert.Browser.Commands
{
    public abstract class MediasCommand : BaseCommand
    {
        #region Dependency Properties

        /// <summary>
        /// Set from the default view's current item by HandleCurrentMediaChanged, and cleared when
        /// MediaView becomes null.
        /// </summary>
        public static readonly DependencyProperty CurrentMediaProperty
          = DependencyProperty.Register("CurrentMedia", typeof(ElementInstance), typeof(MediasCommand),
              new UIPropertyMetadata(null));

        public ElementInstance CurrentMedia
        {
            get { return (ElementInstance)GetValue(CurrentMediaProperty); }
            set { SetValue(CurrentMediaProperty, value); }
        }


        public static readonly DependencyProperty MediaViewProperty
            = DependencyProperty.Register("MediaView", typeof(MediaView), typeof(MediasCommand),
                new UIPropertyMetadata(null, HandleMediaViewChanged));

        public MediaView MediaView
        {
            get { return (MediaView)GetValue(MediaViewProperty); }
            set { SetValue(MediaViewProperty, value); }
        }

        
        /// <summary>
        /// A callback installed on the MediaView property dependency property,
        ///which is responsible for registering the command on the appropriate view.
        /// </summary>
        private static void HandleMediaViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var command = (MediasCommand)d;
            var oldCollectionView = (IEnumerable)e.OldValue;
            var newCollectionView = (IEnumerable)e.NewValue;

            // Handlers are detached from the old view first, so a command moved to another
            // MediaView stops reacting to the previous one; GetDefaultView returns the same
            // default view for a collection, so the removal matches the earlier subscription.
            if (oldCollectionView != null)
            {
                var oldMediaView = (MediaView)e.OldValue;
                var oldView = CollectionViewSource.GetDefaultView(oldCollectionView);
                oldView.CurrentChanged -= command.HandleCurrentMediaChanged;
                oldMediaView.IsPresentChanged -= command.HandleIsPresentChanged;
                oldMediaView.SelectionChanged -= command.HandleSelectedionChanged;
            }

            if (newCollectionView != null)
            {
                var newView = CollectionViewSource.GetDefaultView(newCollectionView);
                // Stored so that HandleCurrentMediaChanged can read CurrentItem later.
                command.View = newView;
                command.View.CurrentChanged += command.HandleCurrentMediaChanged;
                command.MediaView.IsPresentChanged += command.HandleIsPresentChanged;
                command.MediaView.SelectionChanged += command.HandleSelectedionChanged;
            }
            else
            {
                // With no view left, the mirrored current media is cleared.
                command.CurrentMedia = null;
            }
        }

        #endregion

        #region Protected Constructors

        // Avoid instances of the class, this one should be used as a base class only...
        protected MediasCommand()
            : base()
        {

        }

        #endregion

        #region Protected Methods

        protected override bool CanExecuteOverride(object parameter)
        {
            // Count() enumerates SelectedItems on each evaluation; an empty selection disables
            // every derived command that relies on this base check.
            return base.CanExecuteOverride(parameter)
                && ( MediaView != null )
                && ( MediaView.SelectedItems.Count() > 0 );
        }

        #endregion

        #region Internal Fields

        /// <summary>
        /// Default collection view of the current MediaView, assigned in HandleMediaViewChanged.
        /// </summary>
        internal ICollectionView View;

        #endregion

        #region Private Methods

        private void HandleCurrentMediaChanged(object sender, EventArgs e)
        {
            // The cast requires the view's current item to be an ElementInstance or null.
            CurrentMedia = (ElementInstance)View.CurrentItem;
            InvalidateCommand();
        }

        /// <summary>
        /// Invoked from MediaView.IsPresentChanged and SelectionChanged; each handler only marks
        /// the command stale and leaves the recompute to the queued pass.
        /// </summary>
        public void HandleIsPresentChanged(object sender, EventArgs e)
        {
            InvalidateCommand();
        }

        public void HandleSelectedionChanged(object sender, EventArgs e)
        {
            InvalidateCommand();
        }

        #endregion
    }
}
