/*
 * Groups media elements by the folders in their file paths, one group per FolderKey.
 * UpdateFolderKeys must run on an element before grouping, because SelectKeys only returns the
 * FolderKeys array it stored there. Each new group takes its thumbnail from the source of its
 * key's MediaSource.
 */
using Telranix.MediaExpert.Browser.Indexing;
using System.Windows;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public sealed class FolderGroupMapping : MultiKeyGroupMapping<FolderKey>
    {
        /// <summary>
        /// Registered with empty UIPropertyMetadata, so Source reads as null until it is set.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Source), typeof(FolderGroupMapping), new UIPropertyMetadata());

        public FolderGroupMapping()
            : base(null)
        {
        }

        protected override MediaGroup OnCreateGroup(FolderKey key)
        {
            var group = base.OnCreateGroup(key);
            group.SetValue(DisplayInfo.ThumbnailProperty, key.MediaSource.Source.Thumbnail);
            return group;
        }

        protected override FolderKey[] SelectKeys(ElementInstance instance)
        {
            return instance.FolderKeys;
        }

        internal static void UpdateFolderKeys(ElementInstance instance)
        {
            // Builds one key per entry of Filepath, at the same index. A path inside a user
            // special folder also gets a friendly form, and the key records whether it has one.
            var filepath = instance.Filepath;
            var folderKeys = new FolderKey[filepath.Length];

            for (int i = folderKeys.Length - 1; i > -1; i -= 1)
            {
                var originalPath = filepath[i];
                // Appending a backslash lets a path that is the special folder itself match, not
                // only paths beneath it.
                var userSpecialFolder = DirectoriesValidator.GetUserSpecialFolder(originalPath + '\\');
                // Cutting at FullPath.Length - 1 keeps the folder's trailing separator when
                // FullPath ends with one. With FullPath "C:\P\" and DisplayName "Pictures",
                // "C:\P\x" becomes "Pictures\x" and "C:\P" becomes "Pictures".
                var path = userSpecialFolder != null ? (userSpecialFolder.DisplayName + originalPath.Substring(userSpecialFolder.FullPath.Length - 1)) : originalPath;
                folderKeys[i] = new FolderKey(instance.MediaSource, originalPath, path, userSpecialFolder != null);
            }

            instance.FolderKeys = folderKeys;
        }

        public Source Source
        {
            get
            {
                return (Source)this.GetValue(SourceProperty);
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }
    }
}
