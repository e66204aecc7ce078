/*
 * Defines three attached properties, Description, DisplayName and Thumbnail, that any
 * DependencyObject can carry for display. Each has the static Get/Set accessor pair that WPF looks
 * for when the property is set from XAML, and every accessor rejects a null target.
 */
using System;
using System.Windows;
using System.Windows.Media;


namespace Telranix.MediaExpert.Browser
{
    public static class DisplayInfo
    {
        #region Dependency Properties

        /// <summary>
        /// Registered with empty UIPropertyMetadata, so the default value is null and no change
        /// callback runs.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.RegisterAttached(
            "Description",
            typeof(string),
            typeof(DisplayInfo),
            new UIPropertyMetadata());

        public static string GetDescription(DependencyObject obj)
        {
            // A null target throws ArgumentNullException here instead of failing inside GetValue.
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (string)obj.GetValue(DescriptionProperty);
        }

        public static void SetDescription(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(DescriptionProperty, value);
        }


        public static readonly DependencyProperty DisplayNameProperty =
        DependencyProperty.RegisterAttached(
            "DisplayName",
            typeof(string),
            typeof(DisplayInfo),
            new UIPropertyMetadata());

        public static string GetDisplayName(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (string)obj.GetValue(DisplayNameProperty);
        }

        public static void SetDisplayName(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(DisplayNameProperty, value);
        }


        /// <summary>
        /// Unlike the two string properties, Thumbnail holds a Brush, so it can be bound to any
        /// Brush-typed property such as Fill or Background.
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty =
        DependencyProperty.RegisterAttached(
            "Thumbnail",
            typeof(Brush),
            typeof(DisplayInfo),
            new UIPropertyMetadata());

        public static Brush GetThumbnail(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (Brush)obj.GetValue(ThumbnailProperty);
        }

        public static void SetThumbnail(DependencyObject obj, Brush value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(ThumbnailProperty, value);
        }

        #endregion
    }
}
