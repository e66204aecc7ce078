/*
 * Base for file operations that each own a pane and expose bindable Name, Icon, Enable and
 * IsOpened values. Opening one, either by Invoke or by setting IsOpened to true, closes every
 * other opened operation in FileOperationsService.Current.Operations. The pane's property control
 * is created lazily from the type passed to the constructor, and its DataContext is bound to the
 * operation. Subclasses hook in through Invoke, IsOpening and UpdateIsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace BRAVATRO.Shell.Editor.FileOperations
{
    public abstract class BaseFileOperation : DependencyObject, IFileOperation
    {
        private Control _propertyControl;

        /// <summary>
        /// In design mode it returns early, leaving PropertyControlType and Icon unset, so
        /// PropertyControl returns null. FindResource throws if the key is missing. A resource that
        /// is not a BitmapImage leaves Icon null.
        /// </summary>
        protected BaseFileOperation(Type propertyControlType, string key)
        {
            if (Helper.IsInDesignMode)
            {
                return;
            }

            PropertyControlType = propertyControlType;
            var image = Application.Current.FindResource(key) as BitmapImage;
            if (image != null)
            {
                Icon = new Image { Source = image };
            }
        }

        private void CloseOthersPane()
        {
            var operations = FileOperationsService.Current.Operations;
            // Each entry is cast to BaseFileOperation, so a list entry of another type throws
            // InvalidCastException.
            foreach (BaseFileOperation operation in operations)
            {
                if (operation == this) continue;
                if (operation.IsOpened)
                {
                    // Setting false re-enters HandleIsOpenedChange, which returns at once for
                    // false, so closing others never cascades.
                    operation.IsOpened = false;
                }
            }
        }

        /// <summary>
        /// Only closes the other panes; it does not set IsOpened on this operation.
        /// </summary>
        public virtual void Invoke()
        {
            CloseOthersPane();
        }

        public virtual void IsOpening() { }

        public virtual void UpdateIsEnabled()
        {
        }

        public bool DontClose { get; set; }

        public bool Enable
        {
            get { return (bool)GetValue(EnableProperty); }
            set { SetValue(EnableProperty, value); }
        }

        #region Icon

        public Image Icon
        {
            get { return (Image)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        #endregion Icon

        #region IsOpened

        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        private static void HandleIsOpenedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var baseFileOperation = (BaseFileOperation)d;
            // Only the change to true does any work. Other panes are closed first, then the
            // IsOpening hook runs.
            if (!(bool)e.NewValue) return;

            baseFileOperation.CloseOthersPane();
            baseFileOperation.IsOpening();
        }

        #endregion IsOpened

        #region Name

        public string Name 
        { 
            get { return (string)GetValue(NameProperty); } 
            set { SetValue(NameProperty, value); } 
        }

        #endregion Name

        #region PropertyControl
        public Control PropertyControl
        {
            get
            {
                // The control is built once and cached. With no PropertyControlType it stays null.
                if (_propertyControl == null && PropertyControlType != null)
                {
                    // Activator needs a public parameterless constructor. A type that is not a
                    // Control yields null through the as cast and then the exception below.
                    _propertyControl = Activator.CreateInstance(PropertyControlType) as Control;
                    if (_propertyControl == null)
                    {
                        throw new Exception("Unable to cast '" + PropertyControlType + "' as 'Control'");
                    }
                    // A binding with Source and no Path makes the operation itself the
                    // DataContext.
                    var binding = new Binding
                    {
                        Source = this
                    };
                    _propertyControl.SetBinding(FrameworkElement.DataContextProperty, binding);
                }
                return _propertyControl;
            }
        }

        protected Type PropertyControlType { get; private set; }
        #endregion PropertyControl

        #region EnableProperty

        /// <summary>
        /// Enable defaults to true.
        /// </summary>
        public static readonly DependencyProperty EnableProperty =
            DependencyProperty.Register("Enable", typeof(bool),
            typeof(BaseFileOperation), new UIPropertyMetadata(true));

        #endregion EnableProperty

        #region IconProperty

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(Image),
            typeof(BaseFileOperation), new UIPropertyMetadata());

        #endregion IconProperty

        #region IsOpenedProperty

        /// <summary>
        /// IsOpened defaults to false; HandleIsOpenedChange enforces the one-open-pane rule.
        /// </summary>
        public static readonly DependencyProperty IsOpenedProperty =
            DependencyProperty.Register("IsOpened", typeof(bool), 
            typeof(BaseFileOperation), new UIPropertyMetadata(false, HandleIsOpenedChange));
            
        #endregion IsOpenedProperty

        #region NameProperty

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string),
            typeof(BaseFileOperation), new UIPropertyMetadata());

        #endregion NameProperty
    }
}
