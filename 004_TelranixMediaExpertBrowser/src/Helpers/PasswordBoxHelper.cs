/*
 * Exposes a PasswordBox's text as the bindable attached string property Password. When
 * AttachPassword is true, typing copies box.Password into the attached property. A value set on
 * the attached property, for example by a binding, is written back into the box. The private
 * UpdatingPassword flag marks the first direction, so the property callback does not push the same
 * text straight back into the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Browser.Helpers
{
    public static class PasswordBoxHelper
    {
        #region attached properties

        public static readonly DependencyProperty AttachPassword =
            DependencyProperty.RegisterAttached("AttachPassword", typeof(bool), typeof(PasswordBoxHelper),
                new PropertyMetadata(false, OnAttachPasswordChanged));

        public static readonly DependencyProperty Password =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordChanged));

        private static readonly DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxHelper));

        #endregion



        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox;

            if (box == null) return;

            // The flag is raised around SetPassword so that OnPasswordChanged, which runs inside
            // that call, skips assigning box.Password.
            SetUpdatingPassword(box, true);
            SetPassword(box, box.Password);
            SetUpdatingPassword(box, false);
        }

        #region attached property accessors

        public static void SetAttachPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachPassword, value);
        }

        public static bool GetAttachPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachPassword);
        }

        private static void OnAttachPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;

            if (box == null) return;
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // Unhooking for the old value before hooking for the new one keeps at most one
            // subscription per box.
            if (oldValue)
            {
                box.PasswordChanged -= HandlePasswordChanged;
            }

            if (newValue)
            {
                box.PasswordChanged += HandlePasswordChanged;
            }
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(Password);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(Password, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;

            // only handle this event when the property is attached to a PasswordBox
            // and when the AttachPassword property is set to true
            if (box == null || !GetAttachPassword(d)) return;
            // Detaching during the assignment stops the box's own PasswordChanged from re-entering
            // HandlePasswordChanged; the handler is hooked again afterwards because AttachPassword
            // is known to be true here.
            box.PasswordChanged -= HandlePasswordChanged;
            var newPassword = (string)e.NewValue;
            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }
            box.PasswordChanged += HandlePasswordChanged;
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }

        #endregion
    }
}
