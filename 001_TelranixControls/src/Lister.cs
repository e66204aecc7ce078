using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.Controls
{
    /// <summary>
    /// A file or a directory shown by a <see cref="Lister"/>.
    /// </summary>
    public interface IListerEntry
    {
        string Path { get; }
    }

    /// <summary>
    /// A directory shown by a <see cref="Lister"/>: its entries, and the directory above it.
    /// </summary>
    public interface IListerDirectory : IListerEntry
    {
        IListerDirectory Parent { get; }
        ListerEntryCollection SubEntries { get; }
    }

    public class ListerEntryCollection : ObservableCollection<IListerEntry>
    {
    }

    /// <summary>
    /// Lists the entries of <see cref="CurrentDirectory"/>. Double-click or Enter opens a directory, or runs
    /// <see cref="FileOpenCommand"/> on a file; Backspace goes up, but not above <see cref="RootDirectory"/>;
    /// F5 runs <see cref="RefreshCommand"/>.
    /// </summary>
    public class Lister : ListBox
    {
        private IListerDirectory _currentDirectory;

        public IListerDirectory RootDirectory { get; set; }

        public IListerDirectory CurrentDirectory
        {
            get { return _currentDirectory; }
            set
            {
                _currentDirectory = value;
                ItemsSource = value == null ? null : value.SubEntries;
            }
        }

        /// <summary>
        /// The selected file; null when nothing or a directory is selected.
        /// </summary>
        public IListerEntry CurrentFile
        {
            get { return SelectedItem is IListerDirectory ? null : SelectedItem as IListerEntry; }
        }

        public ICommand FileOpenCommand { get; set; }

        public ICommand RefreshCommand { get; set; }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Open(SelectedItem as IListerEntry);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Open(SelectedItem as IListerEntry);
            else if (e.Key == Key.Back && CurrentDirectory != null && CurrentDirectory != RootDirectory && CurrentDirectory.Parent != null)
                CurrentDirectory = CurrentDirectory.Parent;
            else if (e.Key == Key.F5 && RefreshCommand != null && RefreshCommand.CanExecute(null))
                RefreshCommand.Execute(null);
            else
            {
                base.OnKeyDown(e);
                return;
            }
            e.Handled = true;
        }

        private void Open(IListerEntry entry)
        {
            IListerDirectory directory = entry as IListerDirectory;
            if (directory != null)
                CurrentDirectory = directory;
            else if (entry != null && FileOpenCommand != null && FileOpenCommand.CanExecute(entry))
                FileOpenCommand.Execute(entry);
        }
    }
}
