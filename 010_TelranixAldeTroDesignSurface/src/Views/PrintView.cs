/*
 * Design view for a print document that shows one zone at a time inside an Artboard. The
 * constructor opens the zone at LastZoneIndex, installs a pager, registers the zoom commands and a
 * space-bar pan behaviour, and subscribes to events. DisposeManagedResources reverses these steps
 * and disposes the view model. Switching CurrentZone tears down selection and adorners, wraps the
 * new zone in a SceneTreeView, and adds the adorner set once that tree loads. Selection changes
 * rebuild rich-text adorners. Hit testing returns distinct direct children of the active zone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Collections.Generic;

using Telranix.Core;
using Telranix.Controls;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.Documents.Commands;
using Telranix.AldeTro.DesignSurface;
using Telranix.AldeTro.DesignSurface.Adorners;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;

namespace Telranix.AldeTro.DesignSurface.Views
{
	public class PrintView : SceneView
	{
		/// <summary>
		/// Rich-text adorners currently attached. They are removed and rebuilt on every selection
		/// change.
		/// </summary>
		private List<RichTextAdorner> _adorners = new List<RichTextAdorner>( );
		/// <summary>
		/// RichTextBoxes still waiting for Loaded. Each has rtb_Loaded attached and its
		/// RichTextElement stored in Tag.
		/// </summary>
		private List<RichTextBox> _pendingRichTexts = new List<RichTextBox>( );

		#region Construction

		// Construcion
		internal PrintView( SceneViewModel viewModel )
			: base( viewModel )
		{
			Artboard = new Artboard { Padding = new Thickness( 30 ) };
			Artboard.ZoomChanged += Artboard_ZoomChanged;
			Artboard.ForceRefresh += Artboard_ForceRefresh;

			// get preferred zone
			PrintDocument document = ( PrintDocument )viewModel.Document;
			// Zones are the children of the root's first child, and LastZoneIndex picks the one
			// shown first. Assigning CurrentZone here runs the full zone-switch path. No
			// CurrentZoneChanging handler can be attached yet, so this switch cannot be cancelled.
			CurrentZone = ViewModel.GetSceneElement( ViewModel.Document.RootNode.Children[ 0 ].Children[ document.LastZoneIndex ] );

			// add toolbar
			Telranix.AldeTro.DesignSurface.Controls.PrintEditPager pager = new Telranix.AldeTro.DesignSurface.Controls.PrintEditPager( );
			// The CurrentZone setter's cancel path casts NavigationContent back to this pager to
			// reset its binding.
			pager.DataContext = this;
			Artboard.NavigationContent = pager;

			// init "scope"
			ScopeElement = Artboard;
			// add Commands
			ViewModel.CommandService.AddCommand( "ZoomIn", new ZoomInCommand( this ) );
			// These command names must match the RemoveCommand calls in DisposeManagedResources.
			ViewModel.CommandService.AddCommand( "ZoomOut", new ZoomOutCommand( this ) );
			ViewModel.CommandService.AddCommand( "ActualSize", new ActualSizeCommand( this ) );
			ViewModel.CommandService.AddCommand( "Fit", new FitCommand( this ) );
			ViewModel.CommandService.AddCommand( "ZoomFactor", new ZoomFactorCommand( this ) );

			ViewModel.SelectionChanged += ElementSelectionSet_Changed;
			ViewModel.NeedsRefreshChanged += new EventHandler(ViewModel_NeedsRefreshChanged);

			// The space-bar pan behaviour is registered only when the tool manager has a PanTool.
			Tool tool = ViewModel.DesignerContext.ToolManager.FindTool( typeof( Tools.PanTool ) );
			if ( tool != null )
			{
				EventRouter.ModifierKeyBehaviorManager.Register( new PanToolModifierKeyBehaviorFactory( ) );
			}
		}


		// Allow user to refresh the view when the property NeedRefresh is true
		void ViewModel_NeedsRefreshChanged(object sender, EventArgs e)
		{
			// Only the change to true is acted on here. Artboard_ForceRefresh sets the flag back
			// to false, and this handler then ignores that change.
			if (ViewModel.NeedsRefresh)
			{
				Artboard.CanRefresh = true;		// Enable "Refresh" zoom icon in toolbox
			}
		}


		void Artboard_ForceRefresh(object sender, EventArgs e)
		{
			// Reset the flag and the icon before refreshing, so the icon stays off until the view
			// model raises NeedsRefresh again.
			ViewModel.NeedsRefresh = false;		
			Artboard.CanRefresh = false;		// Disable "Refresh" zoom icon in toolbox

			// Refresh bitmap on each images and metafiles in ActiveSceneInsertionPoint
			foreach (SceneElement element in ViewModel.ActiveSceneInsertionPoint.GetDescendants())
			{
				// Images and metafiles at any depth under the current zone are refreshed. Other
				// element types are skipped.
				if (element is  Telranix.AldeTro.DesignSurface.ViewModels.ImageElement)
					((Telranix.AldeTro.DesignSurface.ViewModels.ImageElement)element).Refresh();
				else if (element is Telranix.AldeTro.DesignSurface.ViewModels.MetafileElement)
					((Telranix.AldeTro.DesignSurface.ViewModels.MetafileElement)element).Refresh();
			}
		}

		protected override void DisposeManagedResources( )
		{
			Artboard.ZoomChanged -= Artboard_ZoomChanged;
			Artboard.ForceRefresh -= Artboard_ForceRefresh;
			// Clearing before unsubscribing from SelectionChanged lets a resulting selection
			// change still reach ElementSelectionSet_Changed, which detaches the rich-text
			// adorners.
			ViewModel.ClearSelection( );
			ViewModel.NeedsRefreshChanged -= ViewModel_NeedsRefreshChanged;
			ViewModel.SelectionChanged -= ElementSelectionSet_Changed;
			ViewModel.CommandService.RemoveCommand( "ZoomIn" );
			ViewModel.CommandService.RemoveCommand( "ZoomOut" );
			ViewModel.CommandService.RemoveCommand( "ActualSize" );
			ViewModel.CommandService.RemoveCommand( "Fit" );
			ViewModel.CommandService.RemoveCommand( "ZoomFactor" );
			// Assigning null runs the zone-switch path, which clears the selection, removes the
			// adorners and empties the Artboard. A CurrentZoneChanging handler can still veto it.
			CurrentZone = null;
			// The view disposes the view model it was constructed with.
			ViewModel.Dispose( );
			base.DisposeManagedResources( );
		}

		private AdornerLayer GetAdornerLayer( Visual visual )
		{
			// Every caller gets the layer above the Artboard's ZoomContentPresenter, whatever
			// visual it passes.
			return AdornerLayer.GetAdornerLayer( Artboard.ZoomContentPresenter );
		}

		/// <summary>
		/// Handle event Changed on ViewModel.ElementSelectionSet
		/// Correct bug with disappear of RichTextBox
		/// </summary>  
		void ElementSelectionSet_Changed( object sender, EventArgs e )
		{
			// First undo the previous selection. End editing and detach every adorner, and unhook
			// boxes still waiting to load so deselected elements never receive one.
			foreach ( RichTextAdorner adorner in _adorners )
			{
				adorner.EditingElement.IsEditing = false;
				GetAdornerLayer( adorner.AdornedElement ).Remove( adorner );
			}
			_adorners.Clear( );
			foreach ( RichTextBox pending in _pendingRichTexts )
			{
				pending.Loaded -= rtb_Loaded;
				pending.Tag = null;
			}
			_pendingRichTexts.Clear( );

			// A RichTextBox that already has a ContentControl parent is adorned at once. Otherwise
			// it waits for Loaded, with its element kept in Tag.
			foreach ( SceneElement element in ViewModel.ElementSelectionSet.Selection )
			{
				if ( element is RichTextElement )
				{
					RichTextBox richText = ( ( RichTextElement )element ).RichTextBox;
					ContentControl container = richText.Parent as ContentControl;
					if ( container != null )
					{
						RichTextAdorner adorner = new RichTextAdorner( element as RichTextElement, container );
						GetAdornerLayer( container ).Add( adorner );
						_adorners.Add( adorner );
					}
					else
					{
						// Use of loaded event to link editing element with template container
						richText.Loaded += rtb_Loaded;
						richText.Tag = element;
						_pendingRichTexts.Add( richText );
					}
				}
			}

		}

		private void rtb_Loaded( object sender, RoutedEventArgs e )
		{
			RichTextBox richText = ( RichTextBox )sender;
			// Detach first so each box is handled once. If the parent is still not a
			// ContentControl, the box is dropped from the pending list without an adorner.
			richText.Loaded -= rtb_Loaded;
			_pendingRichTexts.Remove( richText );
			RichTextElement editingElement = richText.Tag as RichTextElement;
			richText.Tag = null;
			ContentControl container = richText.Parent as ContentControl;
			if ( container != null )
			{
				RichTextAdorner adorner = new RichTextAdorner( editingElement, container );
				GetAdornerLayer( container ).Add( adorner );
				_adorners.Add( adorner );
			}
		}

		public SelectionAdorner SelectionAdorner
		{
			get;
			private set;
		}

		public SelectionTrackerAdorner SelectionTrackerAdorner
		{
			get;
			private set;
		}

		public MaskAdorner MaskAdorner
		{
			get;
			private set;
		}

		public EmptyTextAdorner EmptyTextAdorner
		{
			get;
			private set;
		}

		public SnapLineAdorner SnapLineAdorner
		{
			get;
			private set;
		}

		public FeedbackAdorner FeedbackAdorner
		{
			get;
			private set;
		}

		public CropAdorner CropAdorner
		{
			get;
			private set;
		}

		public PenAdorner PenAdorner
		{
			get;
			private set;
		}

		/// <summary>
		/// The stored visibility outlives adorner rebuilds. AddAdorners applies it to each new crop
		/// adorner, and the setter pushes changes to the live one if it exists.
		/// </summary>
		private Visibility _cropAdornerVisibility = Visibility.Collapsed;
		public Visibility CropAdornerVisibility
		{
			get { return _cropAdornerVisibility; }
			set
			{
				// The hook runs only on a real change and receives both the old and the new value.
				if ( _cropAdornerVisibility != value )
				{
					Visibility old = _cropAdornerVisibility;
					_cropAdornerVisibility = value;
					OnCropAdornerVisibilityChanged( old, value );
				}
			}
		}

		protected virtual void OnCropAdornerVisibilityChanged( Visibility oldValue, Visibility newValue )
		{
			if ( CropAdorner != null )
			{
				CropAdorner.Visibility = newValue;
			}
		}

		private Visibility _selectionAdornerVisibility = Visibility.Collapsed;
		public Visibility SelectionAdornerVisibility
		{
			get { return _selectionAdornerVisibility; }
			set
			{
				if ( _selectionAdornerVisibility != value )
				{
					Visibility old = _selectionAdornerVisibility;
					_selectionAdornerVisibility = value;
					OnSelectionAdornerVisibilityChanged( old, value );
				}
			}
		}

		/// <summary>
		/// This setting drives SelectionTrackerAdorner. The SelectionAdorner created beside it is
		/// not affected.
		/// </summary>
		protected virtual void OnSelectionAdornerVisibilityChanged( Visibility oldValue, Visibility newValue )
		{
			if ( SelectionTrackerAdorner != null )
			{
				SelectionTrackerAdorner.Visibility = newValue;
			}
		}

		private Visibility _PenAdornerVisibility = Visibility.Collapsed;
		public Visibility PenAdornerVisibility
		{
			get { return _PenAdornerVisibility; }
			set
			{
				if ( _PenAdornerVisibility != value )
				{
					Visibility old = _PenAdornerVisibility;
					_PenAdornerVisibility = value;
					OnPenAdornerVisibilityChanged( old, value );
				}
			}
		}

		protected virtual void OnPenAdornerVisibilityChanged( Visibility oldValue, Visibility newValue )
		{
			if ( PenAdorner != null )
			{
				PenAdorner.Visibility = newValue;
			}
		}

		private void AddAdorners( )
		{
			// in case this is a real view, create the selection adorner;
			if ( SelectionAdorner == null )
			{
				// SelectionAdorner marks whether the whole set exists. RemoveAdorners checks it
				// too, so the eight adorners are added and removed as a unit and repeated calls
				// add nothing twice.
				SelectionAdorner = new SelectionAdorner( this, Artboard.Content as UIElement );
				GetAdornerLayer( Artboard ).Add( SelectionAdorner );
				// Tracker, crop and pen adorners start with the stored visibilities, so settings
				// made while no zone was shown take effect.
				SelectionTrackerAdorner = new Telranix.AldeTro.DesignSurface.Adorners.SelectionTrackerAdorner( this, Artboard.Content as UIElement ) { Visibility = SelectionAdornerVisibility };
				GetAdornerLayer( Artboard ).Add( SelectionTrackerAdorner );
				MaskAdorner = new MaskAdorner( this, Artboard.Content as UIElement );
				GetAdornerLayer( Artboard ).Add( MaskAdorner );
				EmptyTextAdorner = new EmptyTextAdorner( this, Artboard.Content as UIElement );
				GetAdornerLayer( Artboard ).Add( EmptyTextAdorner );
				SnapLineAdorner = new SnapLineAdorner( this, Artboard.Content as UIElement );
				GetAdornerLayer( Artboard ).Add( SnapLineAdorner );
				FeedbackAdorner = new Telranix.AldeTro.DesignSurface.Adorners.FeedbackAdorner( this, Artboard.Content as UIElement );
				GetAdornerLayer( Artboard ).Add( FeedbackAdorner );
				CropAdorner = new CropAdorner( this, Artboard.Content as UIElement ) { Visibility = CropAdornerVisibility };
				GetAdornerLayer( Artboard ).Add( CropAdorner );
				PenAdorner = new PenAdorner( this, Artboard.Content as UIElement ) { Visibility = PenAdornerVisibility };
				GetAdornerLayer( Artboard ).Add( PenAdorner );
			}
		}

		private void RemoveAdorners( )
		{
			if ( SelectionAdorner != null )
			{
				GetAdornerLayer( Artboard ).Remove( MaskAdorner );
				GetAdornerLayer( Artboard ).Remove( SelectionAdorner );
				GetAdornerLayer( Artboard ).Remove( SelectionTrackerAdorner );
				GetAdornerLayer( Artboard ).Remove( EmptyTextAdorner );
				GetAdornerLayer( Artboard ).Remove( SnapLineAdorner );
				GetAdornerLayer( Artboard ).Remove( FeedbackAdorner );
				GetAdornerLayer( Artboard ).Remove( CropAdorner );
				GetAdornerLayer( Artboard ).Remove( PenAdorner );

				// Clearing every reference lets the next AddAdorners build a fresh set for the new
				// zone.
				SelectionAdorner = null;
				SelectionTrackerAdorner = null;
				MaskAdorner = null;
				EmptyTextAdorner = null;
				SnapLineAdorner = null;
				FeedbackAdorner = null;
				CropAdorner = null;
				PenAdorner = null;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Raised before a zone switch. A handler sets Cancel to keep the current zone.
		/// </summary>
		public event System.ComponentModel.CancelEventHandler CurrentZoneChanging;

		public SceneElement CurrentZone
		{
			get
			{
				return ViewModel.ActiveSceneInsertionPoint;
			}
			set
			{
				// if we need to change the zone:
				if ( ViewModel.ActiveSceneInsertionPoint != value )
				{
					// ask confirmation if we have to.					
					if ( CurrentZoneChanging != null )
					{
						System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs( );
						CurrentZoneChanging( this, e );
						if ( e.Cancel )
						{
							// Force the re-binding to the initial zone.
							( Artboard.NavigationContent as Telranix.AldeTro.DesignSurface.Controls.PrintEditPager ).UpdateBinding( );
							// The pager may already display the rejected zone, so its binding is
							// reset to the current zone before returning.
							return;
						}
					}

					// remove old zone;
					if ( ViewModel.ActiveSceneInsertionPoint != null )
					{
						// Teardown order for the old zone: selection first, then adorners, then
						// the displayed content.
						ViewModel.ClearSelection( );
						RemoveAdorners( );
						Artboard.Content = null;
					}

					// define new zone;
					ViewModel.ActiveSceneInsertionPoint = value;
					if ( value != null )
					{
						// Record the zone's position among the root's first child's children, so
						// the constructor reopens this zone next time.
						ViewModel.Document.LastZoneIndex = ViewModel.GetSceneElement( ViewModel.Document.RootNode.Children[ 0 ] ).Children.IndexOf( value );
					}

					// if not empty, display zone card and notify changed.
					if ( ViewModel.ActiveSceneInsertionPoint != null )
					{
						// The zone becomes the single item of a SceneTreeView sized to the zone.
						// The cast expects the insertion point to be a ZoneElement.
						ZoneElement elem = ViewModel.ActiveSceneInsertionPoint as ZoneElement;
						SceneTreeView treeview = new SceneTreeView( );
						treeview.Items.Add( elem );
						treeview.Width = elem.Width;
						treeview.Height = elem.Height;
						Artboard.Content = treeview;
						if ( EventRouter != null )
						{
							// Point event routing at the new tree, which ViewRootContainer now
							// returns.
							EventRouter.RootElement = ViewRootContainer;
						}
						// Adds the adorners once the new zone is loaded
						treeview.Loaded += Artboard_Loaded;
					}

					// Raised whenever the zone actually changes, including a change to null.
					OnPropertyChanged( "CurrentZone" );
				}
			}
		}

		public SceneElementChildrenCollection Zones
		{
			get
			{
				// The same list the CurrentZone setter uses when it computes LastZoneIndex.
				return ViewModel.GetSceneElement( ViewModel.Document.RootNode ).Children[ 0 ].Children;
			}
		}

		void Artboard_ZoomChanged( object sender, ZoomChangedEventArgs e )
		{
			// Zoom reads Artboard.Zoom, so this notification makes bindings re-read it.
			OnPropertyChanged( "Zoom" );
}

		// adds the adorners once the new zone is loaded
		void Artboard_Loaded( object sender, RoutedEventArgs e )
		{
			(( SceneTreeView )sender).Loaded -= Artboard_Loaded;
			// The handler is detached before this call, so a later reload of the same tree does
			// not call it again.
			AddAdorners( );
		}

		#endregion

		public Artboard Artboard
		{
			get;
			private set;
		}

		public new Telranix.AldeTro.DesignSurface.ViewModels.PrintViewModel ViewModel
		{
			get
			{
				// Returns null when the base view model is not a PrintViewModel.
				return base.ViewModel as Telranix.AldeTro.DesignSurface.ViewModels.PrintViewModel;
			}
			set
			{
				base.ViewModel = value;
			}
		}

		public override double Zoom
		{
			get
			{
				return Artboard.Zoom;
			}
		}

		public override System.Windows.FrameworkElement ViewRootContainer
		{
			// Null after a zone is removed, because the switch path clears Artboard.Content.
			get { return Artboard.Content as FrameworkElement; }
		}

		public override IList<SceneElement> PerformHitTest( HitTestParameters hitTestParameters, ICollection<SceneElement> ignoredElements, bool stopAfterFirstHit, bool skipFullyContainedSelectionInObject)
		{
			if ( hitTestParameters == null )
				throw new ArgumentNullException( "hitTestParameters" );

			// Raw hits gathered by MyHitTestResult are mapped to the header element of their
			// nearest enclosing SceneTreeViewItem.
			hitResultsList.Clear( );
			List<SceneElement> elements = new List<SceneElement>( );
			VisualTreeHelper.HitTest( ViewRootContainer, null, MyHitTestResult, hitTestParameters );

			if ( hitResultsList.Count > 0 )
			{
				foreach ( DependencyObject result in hitResultsList )
				{
					SceneTreeViewItem visual = SceneView.FindParent<SceneTreeViewItem>( result );
					if ( visual != null )
					{
						SceneElement resultElement = visual.Header as SceneElement;
						// Keep only direct children of the active zone, each once, skipping
						// anything in ignoredElements. Example: three hits inside one child
						// element add it only once.
						if ( resultElement != null && resultElement.ParentNode == ViewModel.ActiveSceneInsertionPoint && !elements.Contains( resultElement ) )
						{
							if ( ignoredElements == null || !ignoredElements.Contains( resultElement ) )
							{
								elements.Add( resultElement );
							}
						}
					}
				}
			}
			// Returns an empty list, not null, when nothing qualifies.
			return elements;
		}
	}
}
