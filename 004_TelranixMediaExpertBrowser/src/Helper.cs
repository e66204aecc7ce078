/*
 * Static helpers for metadata writebacks to ElementInstance objects, small array, list and date
 * utilities, service and resource lookup, and an attached AutoShowToolTip property.
 * Single-instance writebacks return early when the value is already in place; otherwise they
 * create a writeback, set one field and call Complete. A null keyword or person tag means clear
 * instead of add or remove.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Helpers
{
	public static class Helper
	{
		/// <summary>
		/// One extension per thread, created on first use in SetResourceReference; it is reused and
		/// its ResourceKey is mutated on each call, so threads must not share it.
		/// </summary>
		[ThreadStatic]
		private static DynamicResourceExtension _resourceExtension;

		public static readonly bool IsInDesignMode;
		public static readonly DependencyProperty AutoShowToolTipProperty;
		
		static Helper()
		{
			AutoShowToolTipProperty = DependencyProperty.RegisterAttached( "AutoShowToolTip", typeof( bool ), typeof( Helper ), new UIPropertyMetadata( false, HandleAutoShowToolTipChanged ) );
			// Computed once when the class is first used and never updated afterwards.
			IsInDesignMode = DesignerProperties.GetIsInDesignMode( new DependencyObject() );
		}
		
		/// <summary>
		/// Returns a new array one longer than the input with item placed last, leaving the input
		/// untouched; for example, [a, b] plus c gives [a, b, c].
		/// </summary>
		internal static T[] Add<T>( T[] array, T item )
		{
			T[] result = new T[ array.Length + 1 ];
			Array.Copy( array, result, array.Length );
			result[ array.Length ] = item;
			return result;
		}
		
		internal static void ApplyDateTaken( ElementInstance instance, DateTime? date )
		{
			if ( date == null || instance.DateTaken == date ) return;
			var action = instance.CreateWriteback();
			action.DateTaken = ( DateTime )date;
			action.Complete();
		}
		
		public static void ApplyDateTaken( IEnumerable<ElementInstance> instances, DateTime? date )
		{
			// Checked here so that a null date returns before the sequence is enumerated.
			if ( date == null ) return;
			foreach ( var instance in instances )
				ApplyDateTaken( instance, date );
		}
		
		internal static void ApplyRating( ElementInstance instance, int rating )
		{
			if ( instance.Rating == rating ) return;
			var action = instance.CreateWriteback();
			action.Rating = rating;
			action.Complete();
		}
		
		internal static void ApplyRating( IEnumerable<ElementInstance> instances, int rating )
		{
			foreach ( var instance in instances )
				ApplyRating( instance, rating );
		}
		
		internal static void ApplyKeyword( ElementInstance instance, KeywordTag keyword, bool isRemove )
		{
			// A null keyword clears every keyword on the instance, and isRemove is then ignored.
			if ( keyword == null )
			{
				ClearKeywords( instance );
				return;
			}
			
			if ( isRemove )
				KeywordTagService.RemoveKeyword( keyword, instance );
			else KeywordTagService.Tag( keyword, instance );
		}
		
		internal static void ApplyKeyword( IEnumerable<ElementInstance> instances, KeywordTag keyword, bool isRemove )
		{
			if ( keyword == null )
			{
				ClearKeywords( instances );
				return;
			}
			
			if ( isRemove )
				KeywordTagService.RemoveKeyword( keyword, instances );
			else KeywordTagService.Tag( keyword, instances );
		}
		
		internal static void ApplyPerson( ElementInstance instance, PersonTag person, bool isRemove )
		{
			if ( person == null )
			{
				ClearPersons( instance );
				return;
			}
			
			if ( isRemove )
				PersonTagService.RemovePerson( person, instance );
			else PersonTagService.Tag( person, instance );
		}
		
		internal static void ApplyPerson( IEnumerable<ElementInstance> instances, PersonTag person, bool isRemove )
		{
			if ( person == null )
			{
				ClearPersons( instances );
				return;
			}
			
			if ( isRemove )
				PersonTagService.RemovePerson( person, instances );
			else PersonTagService.Tag( person, instances );
		}
		
		internal static void ClearKeywords( ElementInstance instance )
		{
			if ( instance.Keywords == null ) return;
			var action = instance.CreateWriteback();
			action.Keywords = null;
			action.Complete();
		}
		
		internal static void ClearKeywords( IEnumerable<ElementInstance> instances )
		{
			foreach ( var instance in instances )
				ClearKeywords( instance );
		}
		
		internal static void ClearPersons( ElementInstance instance )
		{
			if ( instance.PersonPositions == null ) return;
			var action = instance.CreateWriteback();
			action.PersonPositions = null;
			action.Complete();
		}
		
		internal static void ClearPersons( IEnumerable<ElementInstance> instances )
		{
			foreach ( var instance in instances )
				ClearPersons( instance );
		}
		
		/// <summary>
		/// Unspecified values keep their ticks but are relabelled with the given kind before
		/// conversion; for example, 12:00 Unspecified with Utc is read as 12:00 UTC and then
		/// shifted to local time. Local values pass through unchanged.
		/// </summary>
		public static DateTime ForceLocalTime( this DateTime d, DateTimeKind expectedKing )
		{
			if ( d.Kind == DateTimeKind.Unspecified )
				d = new DateTime( d.Ticks, expectedKing );
			return d.ToLocalTime();
		}
		
		public static T GetService<T>() where T : class
		{
			// Services are looked up as application resources keyed by the type's simple name; a
			// resource of another type yields null.
			return Application.Current.FindResource( typeof( T ).Name ) as T;
		}
		
		internal static DateTime GetTimestamp( this FileInfo fileInfo )
		{
			if ( fileInfo == null ) throw new ArgumentNullException( "fileInfo" );
			return Max( fileInfo.CreationTime, fileInfo.LastWriteTime );
		}
		
		internal static DateTime Max( DateTime d1, DateTime d2 )
		{
			return d1 > d2 ? d1 : d2;
		}
		
		internal static DateTime Min( DateTime d1, DateTime d2 )
		{
			return d1 < d2 ? d1 : d2;
		}
		
		/// <summary>
		/// Moves the last min(count, source.Count) items to destination in reverse order; for
		/// example, source [1,2,3,4,5] with count 2 appends 5 then 4 and leaves [1,2,3]. A count of
		/// zero or less moves nothing.
		/// </summary>
		internal static void MoveEnd<T>( IList<T> source, IList<T> destination, int count )
		{
			if ( source == null ) throw new ArgumentNullException( "source" );
			if ( destination == null ) throw new ArgumentNullException( "destination" );
			int moveCount = Math.Min( count, source.Count );
			for ( int i = source.Count - moveCount - 1, j = source.Count - 1; j > i; j-- )
			{
				destination.Add( source[ j ] );
				source.RemoveAt( j );
			}
		}
		
		/// <summary>
		/// Builds a copy one shorter by shifting the tail after index left, then copying the head.
		/// For [a,b,c,d] with index 1 the result is [a,c,d]; removing the last index copies only
		/// the head.
		/// </summary>
		internal static T[] RemoveAt<T>( T[] array, int index )
		{
			T[] result = new T[ array.Length - 1 ];
			if ( index < result.Length )
				Array.Copy( array, index + 1, result, index, result.Length - index );
			Array.Copy( array, 0, result, 0, index );
			return result;
		}
		
		public static void SetResourceReference( this DependencyObject o, DependencyProperty property, object resourceName )
		{
			if ( o == null ) throw new ArgumentNullException( "o" );
			if ( property == null ) throw new ArgumentNullException( "property" );
			if ( resourceName == null ) throw new ArgumentNullException( "resourceName" );
			if ( _resourceExtension == null ) _resourceExtension = new DynamicResourceExtension();
			// The key is set only for this ProvideValue call and reset right after, so the shared
			// instance does not keep it.
			_resourceExtension.ResourceKey = resourceName;
			var result = _resourceExtension.ProvideValue( null );
			_resourceExtension.ResourceKey = string.Empty;
			o.SetValue( property, result );
		}
		
		internal static DateTime TruncateMilliseconds( this DateTime date )
		{
			// The cast truncates to whole seconds, which are turned back into ticks at 10,000,000
			// per second; for example, 12:00:05.750 becomes 12:00:05.000. The result's Kind is
			// Unspecified.
			long seconds = ( long )TimeSpan.FromTicks( date.Ticks ).TotalSeconds;
			return new DateTime( seconds * 10000000L );
		}
		
		public static bool GetAutoShowToolTip( DependencyObject obj )
		{
			if ( obj == null ) throw new ArgumentNullException( "obj" );
			return ( bool )obj.GetValue( AutoShowToolTipProperty );
		}
		
		public static void SetAutoShowToolTip( DependencyObject obj, bool value )
		{
			if ( obj == null ) throw new ArgumentNullException( "obj" );
			obj.SetValue( AutoShowToolTipProperty, value );
		}
		
		private static void HandleAutoShowToolTipChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			// True subscribes to ToolTip changes on this object and runs the handler once for the
			// current tooltip; false unsubscribes.
			var descriptor = DependencyPropertyDescriptor.FromProperty( FrameworkElement.ToolTipProperty, o.GetType() );
			if ( ( bool )e.NewValue )
			{
				descriptor.AddValueChanged( o, HandleToolTipChanged );
				HandleToolTipChanged( o, EventArgs.Empty );
				return;
			}
			descriptor.RemoveValueChanged( o, HandleToolTipChanged );
		}
		
		private static void HandleToolTipChanged( object sender, EventArgs e )
		{
			var o = ( FrameworkElement )sender;
			if ( o.ToolTip == null ) return;
			// Reaches WPF's internal PopupControlService by reflection and passes the element to
			// its InspectElementForToolTip method; each lookup step returns quietly if the
			// internal member is missing.
			var type = typeof( Control ).Assembly.GetType( "System.Windows.Controls.PopupControlService", false );
			if ( type == null ) return;
			var propertyInfo = type.GetProperty( "Current", BindingFlags.NonPublic | BindingFlags.Static );
			if ( propertyInfo == null ) return;
			var method = type.GetMethod( "InspectElementForToolTip", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof( DependencyObject ) }, null );
			if ( method == null ) return;
			var o2 = propertyInfo.GetValue( null, null );
			if ( o2 == null ) return;
			method.Invoke( o2, new object[] { o } );
		}
	}
}
