/*
 * Wraps a routed UI command with an icon, and optionally a directory listing, as a bindable view
 * model. Name comes from the command's text, and Command exposes the same command as an ICommand.
 * When a directory is passed to the constructor, a Lister is built with that directory as both
 * root and current, and Child returns it; otherwise Child is null. CurrentDirectory, IsEnabled and
 * IsOpen raise PropertyChanged only when their value actually changes, through virtual On…Changed
 * hooks that derived classes can override.
 */
using System;
using Telranix.Controls;
using Telranix.Core;
using System.Windows.Input;
using System.Windows;
using BRAVATRO.Shell.AldeTro.Models;

namespace BRAVATRO.Shell.AldeTro.ViewModels
{
    public class CommandViewModel : DisposableObject, System.ComponentModel.INotifyPropertyChanged
    {

        private RoutedUICommand _command;
        private object _icon;
        /// <summary>
        /// Stays null unless the constructor receives a directory, so Child is null for commands
        /// created without one.
        /// </summary>
        private Lister _lister = null;
        private FileSystemListerDirectory _CurrentDirectory;
        public FileSystemListerDirectory CurrentDirectory
        {
            get
            {
                return _CurrentDirectory;
            }
            set
            {
                if (_CurrentDirectory != value)
                {
                    FileSystemListerDirectory oldValue = _CurrentDirectory;
                    _CurrentDirectory = value;
                    this.OnCurrentDirectoryChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnCurrentDirectoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            this.OnPropertyChanged("CurrentDirectory");
        }

        private Boolean _IsEnabled = true;
        public CommandViewModel(RoutedUICommand command, object icon, FileSystemListerDirectory currentDirectory = null)
        {
            _command = command;
            _icon = icon;
            if (currentDirectory != null)
            {
                // The Lister gets the directory only here; later assignments to CurrentDirectory
                // are not passed on to it.
                this.CurrentDirectory = currentDirectory;
                _lister = new Lister();
                // Root and current are the same object, so the listing starts at its own root.
                _lister.RootDirectory = CurrentDirectory;
                _lister.CurrentDirectory = CurrentDirectory;
            }
        }

        public UIElement Child
        {
            get { return _lister; }
        }

        public ICommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Adds nothing beyond the base class cleanup.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
        }
        public object Icon
        {
            get
            {
                return _icon;
            }
            // Unlike the other settable properties, assigning Icon raises no PropertyChanged.
            set
            {
                _icon = value;
            }
        }

        public String Name
        {
            get
            {
                // Throws NullReferenceException if the view model was constructed with a null
                // command.
                return _command.Text;
            }
        }

        public Boolean IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                if (_IsEnabled != value)
                {
                    Boolean oldValue = _IsEnabled;
                    _IsEnabled = value;
                    this.OnIsEnabledChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnIsEnabledChanged(Boolean oldValue, Boolean newValue)
        {
            this.OnPropertyChanged("IsEnabled");
        }

        private Boolean _IsOpen;
        public Boolean IsOpen
        {
            get
            {
                return _IsOpen;
            }
            set
            {
                if (_IsOpen != value)
                {
                    Boolean oldValue = _IsOpen;
                    _IsOpen = value;
                    this.OnIsOpenChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnIsOpenChanged(Boolean oldValue, Boolean newValue)
        {
            this.OnPropertyChanged("IsOpen");
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
