/*
 * Lets a PasswordBox or RadPasswordBox take part in password data binding through attached
 * properties. Setting BindPassword to true subscribes HandlePasswordChanged. From then on, typing
 * copies the box's Password into BoundPassword, and a change to BoundPassword from a binding
 * writes back into the box. The private UpdatingPassword flag marks the box-to-property direction,
 * so the change callback does not write the same text back into the box.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

namespace Streamer.Launcher.Infrastructure.Wpf
{
    public static class PasswordBoxAssistant
    {
        /// <summary>
        /// Registered with plain PropertyMetadata, so a binding on it is one-way unless the XAML
        /// requests Mode=TwoWay; without that, typed passwords never reach the source. The callback
        /// fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAssistant), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached(
            "BindPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnBindPasswordChanged));

        private static readonly DependencyProperty UpdatingPassword =
                                                        DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant));
        
        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // RadPasswordBox takes its own path, and every other element is treated as a
            // PasswordBox.
            if (d is RadPasswordBox)
            {
                OnBoundPasswordChangedRadPassword(d, e);
                return;
            }

            PasswordBox box = d as PasswordBox;

            if (d == null || !GetBindPassword(d))
                return;

            // Temporarily remove the event handler to avoid STACK OVERFLOW CRASH
            box.PasswordChanged -= HandlePasswordChanged;
            string newPassword = (string)e.NewValue;

            // While HandlePasswordChanged is copying the box's text into BoundPassword, the flag
            // is true and the box already holds that text, so the text is not assigned again.
            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }

            box.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBoundPasswordChangedRadPassword(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadPasswordBox box = d as RadPasswordBox;

            if (d == null || !GetBindPassword(d))
                return;

            // Temporarily remove the event handler to avoid STACK OVERFLOW CRASH
            box.PasswordChanged -= HandlePasswordChanged;
            string newPassword = (string)e.NewValue;

            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }

            box.PasswordChanged += HandlePasswordChanged;
        }

        /// <summary>
        /// Attaches or detaches the change handler for PasswordBox and RadPasswordBox. Other element
        /// types are ignored here.
        /// </summary>
        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            if (dp is PasswordBox plainBox)
            {
                // Old and new values are handled separately: true to false unsubscribes and false
                // to true subscribes, which leaves at most one subscription from this property.
                if ((bool)e.OldValue)
                    plainBox.PasswordChanged -= HandlePasswordChanged;

                if ((bool)e.NewValue)
                    plainBox.PasswordChanged += HandlePasswordChanged;

                return;
            }

            // RadPasswordBox follows the same subscribe and unsubscribe rules as PasswordBox.
            if (!(dp is RadPasswordBox passwordBox))
                return;

            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            if (oldValue)
                passwordBox.PasswordChanged -= HandlePasswordChanged;

            if (newValue)
                passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is RadPasswordBox)
            {
                HandlePasswordChangedRadPassword(sender);
                return;
            }

            PasswordBox passwordBox = sender as PasswordBox;

            // The flag is raised before BoundPassword is set and lowered afterwards. The
            // OnBoundPasswordChanged callback triggered by this set therefore sees the flag and
            // skips writing into the box.
            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }
        
        private static void HandlePasswordChangedRadPassword(object sender)
        {
            RadPasswordBox passwordBox = sender as RadPasswordBox;

            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        /// <summary>
        /// UpdatingPassword is stored on the box itself, so each box tracks its own update
        /// direction.
        /// </summary>
        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}
