using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace Telranix.Tools.Converters
{
	public class PathToImageSourceConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The cast sits outside the try, so a non-string value throws instead of returning
			// null.
			string relativePath = ( string )value; 
			try 
			{ 
				return new BitmapImage( MakePackUri( relativePath, typeof( PathToImageSourceConverter ).Assembly ) ); 
			} 
			catch ( Exception  ) 
			{ 
				// Any load failure yields null, so the bound image shows nothing.
				return null; 
			} 

		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Makes a Uri for a image-file that is part of the assembly.
		/// </summary>
		/// <param name="relativeFile">File path relative to the assembly</param>
		/// <param name="assembly">Assembly where the image is defined as resource</param>
		/// <returns>Uri that points to the file as a resource of the assembly</returns>
		public static Uri MakePackUri( string relativeFile, Assembly assembly )
		{
			string assemblyShortName;
			if ( !s_assemblyToShortNameDict.TryGetValue( assembly, out assemblyShortName ) )
			{
				// The full name starts "Telranix.Tools, Version=..."; the text before the first
				// comma is the short name.
				assemblyShortName = assembly.ToString().Split( ',' )[0];
				s_assemblyToShortNameDict.Add( assembly, assemblyShortName );
			}
    
			string uriString = "pack://application:,,,/" +
							   assemblyShortName + ";component/" +
							   relativeFile;
			return new Uri( uriString );
		}

		static Dictionary<Assembly, String> s_assemblyToShortNameDict = new Dictionary<Assembly, string>(); 
	}
}
