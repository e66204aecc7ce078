// Stand-in for Microsoft.WindowsAPICodePack.Shell (the Windows API Code Pack's shell library access). Of the
// Windows shell libraries it knows only the default Pictures library: the user's own pictures folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public abstract class ShellObject
	{
		public string Name { get; protected set; }
	}

	public class ShellFileSystemFolder : ShellObject
	{
		internal ShellFileSystemFolder(string path)
		{
			Path = path;
			Name = System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
		}

		public string Path { get; }
	}

	public sealed class ShellLibrary : ShellObject, IEnumerable<ShellFileSystemFolder>, IDisposable
	{
		private readonly List<ShellFileSystemFolder> _folders = new List<ShellFileSystemFolder>();

		private ShellLibrary(string libraryName)
		{
			Name = libraryName;
		}

		/// <summary>Shell libraries exist on Windows only.</summary>
		public static bool IsPlatformSupported
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		/// <summary>Loads a library by name; only "Pictures" is known, holding the user's pictures folder.</summary>
		public static ShellLibrary Load(string libraryName, bool isReadOnly)
		{
			if (!string.Equals(libraryName, "Pictures", StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Unknown shell library: " + libraryName, "libraryName");
			var library = new ShellLibrary(libraryName);
			string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			if (!string.IsNullOrEmpty(pictures) && Directory.Exists(pictures))
				library._folders.Add(new ShellFileSystemFolder(pictures));
			return library;
		}

		public IEnumerator<ShellFileSystemFolder> GetEnumerator()
		{
			return _folders.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
		}
	}
}
