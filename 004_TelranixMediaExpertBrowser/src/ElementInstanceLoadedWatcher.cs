/*
 * Keeps a count, on each targeted ElementInstance, of the loaded watchers that point at it, and
 * shows the instance's media while that count is above zero. Loaded and Unloaded raise and lower
 * the count, and _isLoaded guards against repeated events. A Target change while loaded moves the
 * count from the old instance to the new one. The first watcher on an instance that has no
 * thumbnail flags its thumbnail data as refreshed and requests a thumbnail load.
 */
using System.Windows;

namespace Telranix.MediaExpert.Browser
{
	public sealed class ElementInstanceLoadedWatcher : FrameworkElement
	{
		public static readonly DependencyProperty TargetProperty = DependencyProperty.Register( "Target", typeof( ElementInstance ), typeof( ElementInstanceLoadedWatcher ), new UIPropertyMetadata( new PropertyChangedCallback( HandleTargetChanged ) ) );
		
		private bool _isLoaded;
		public ElementInstanceLoadedWatcher()
		{
			Loaded += HandleLoaded;
			Unloaded += HandleUnloaded;
		}
		
		/// <summary>
		/// Post-decrement means only the drop from 1 to 0 hides the media; with two watchers, going
		/// from 2 to 1 keeps it visible.
		/// </summary>
		private static void Decrement( ElementInstance target )
		{
			if ( target != null )
				if ( target.VisibilityCount-- == 1 ) target.Media.IsVisible = false;
		}
		
		private void HandleLoaded( object sender, RoutedEventArgs e )
		{
			if ( _isLoaded ) return;
			_isLoaded = true;
			Increment();
		}
		
		private void HandleUnloaded( object sender, RoutedEventArgs e )
		{
			if ( !_isLoaded ) return;
			_isLoaded = false;
			Decrement( Target );
		}
		
		private void Increment()
		{
			ElementInstance target = Target;
			if ( target == null || target.VisibilityCount++ != 0 ) return;
			target.Media.IsVisible = true;
			
			if ( target.Thumbnail != null ) return;
			
			System.Threading.Thread.VolatileWrite( ref target.Media.ThumbnailData.Refreshed, 1 );
			target.Media.MediaSource.ThumbnailDatabase.RequestLoad();
		}
		
		public ElementInstance Target
		{
			get { return ( ElementInstance )GetValue( TargetProperty ); }
			set { SetValue( TargetProperty, value ); }
		}
		
		private static void HandleTargetChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			ElementInstanceLoadedWatcher t = ( ElementInstanceLoadedWatcher )d;
			// An unloaded watcher holds no count, so there is nothing to move between targets.
			if ( !t._isLoaded ) return;
			Decrement( ( ElementInstance )e.OldValue );
			t.Increment();
		}
	}
}
