/*
 * Attaches three optional display values (a description string, a display name string and a
 * thumbnail brush) to any DependencyObject through WPF attached properties. Each property is
 * registered with empty UIPropertyMetadata, so a value that was never set reads back as null and
 * no change callback runs. Every getter and setter rejects a null target with
 * ArgumentNullException before touching the property store, and each getter casts the stored
 * object back to string or Brush.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor
{
    public static class DisplayInfo
    {
        #region DependencyProperty

        /// <summary>
        /// Registered as attached so it can be set, including from XAML, on objects of any type;
        /// DisplayInfo is static and never owns an instance.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached(
            "Description", typeof(string), typeof(DisplayInfo), new UIPropertyMetadata());
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.RegisterAttached(
            "DisplayName", typeof(string), typeof(DisplayInfo), new UIPropertyMetadata());
        /// <summary>
        /// Typed as Brush rather than as an image, so a thumbnail can be any brush a control paints
        /// with.
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty = DependencyProperty.RegisterAttached(
            "Thumbnail", typeof(Brush), typeof(DisplayInfo), new UIPropertyMetadata());

        #endregion
        #region Methods

        /// <summary>
        /// Gets value of <see cref="DescriptionProperty"/>.
        /// </summary>
        public static string GetDescription(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            // Registration limits the property to string, so this cast holds for any value stored
            // through SetDescription; a cleared value comes back as null.
            return (string)obj.GetValue(DescriptionProperty);
        }

        /// <summary>
        /// Sets value of <see cref="DescriptionProperty"/>.
        /// </summary>
        public static void SetDescription(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// Gets value of <see cref="DisplayNameProperty"/>.
        /// </summary>
        public static string GetDisplayName(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (string)obj.GetValue(DisplayNameProperty);
        }

        /// <summary>
        /// Sets value of <see cref="DisplayNameProperty"/>.
        /// </summary>
        public static void SetDisplayName(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(DisplayNameProperty, value);
        }

        /// <summary>
        /// Gets value of <see cref="ThumbnailProperty"/>.
        /// </summary>
        public static Brush GetThumbnail(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            // Returns null when no thumbnail was set, so callers have to handle a missing preview.
            return (Brush)obj.GetValue(ThumbnailProperty);
        }

        /// <summary>
        /// Sets value of <see cref="ThumbnailProperty"/>.
        /// </summary>
        public static void SetThumbnail(DependencyObject obj, Brush value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(ThumbnailProperty, value);
        }
        #endregion
    }
}
