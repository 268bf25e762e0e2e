using Microsoft.Xaml.Behaviors;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Printing
{
    public sealed class WatermarkBehavior : Behavior<System.Windows.Controls.TextBox>
    {
        private bool isWatermarkShown;
        private Brush originalForeground;
        private string watermarkText;
        private Brush watermarkBrush;

        public WatermarkBehavior()
        {
        }

        public string WatermarkText
        {
            get { return watermarkText; }
            set { watermarkText = value; }
        }

        public Brush WatermarkBrush
        {
            get { return watermarkBrush; }
            set { watermarkBrush = value; }
        }

        protected override void OnAttached()
        {
            // Captured before any hint is shown so HideWatermark can restore the user's colour
            // rather than WatermarkBrush.
            originalForeground = AssociatedObject.Foreground;
            base.OnAttached();
            // WatermarkText must be set before the behavior attaches; setting it later shows
            // nothing until the box first loses focus empty.
            if (WatermarkText != null)
            {
                ShowWatermark();
            }
            AssociatedObject.GotFocus += OnGotFocus;
            AssociatedObject.LostFocus += OnLostFocus;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // A box left holding only spaces keeps them; the hint returns only when the text is
            // fully empty.
            if (AssociatedObject.Text.Length == 0 && WatermarkText != null)
            {
                ShowWatermark();
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (isWatermarkShown)
            {
                // Only clear the box when the hint is up; otherwise focusing a filled field would
                // erase what the user typed.
                HideWatermark();
            }
        }

        private void ShowWatermark()
        {
            // Show and hide set the text itself, so while the hint is shown AssociatedObject.Text
            // holds the hint, not user input; code reading Text must check isWatermarkShown first.
            AssociatedObject.Foreground = WatermarkBrush;
            AssociatedObject.Text = GetWatermarkText();
            isWatermarkShown = true;
        }

        private void HideWatermark()
        {
            AssociatedObject.Foreground = originalForeground;
            AssociatedObject.Text = string.Empty;
            isWatermarkShown = false;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.GotFocus -= OnGotFocus;
            AssociatedObject.LostFocus -= OnLostFocus;
        }

        /// <summary>
        /// WatermarkText is a lookup key, not the text shown; each known key maps to a translated
        /// string.
        /// </summary>
        private string GetWatermarkText()
        {
            LocalizationManager localization = LocalizationManager.GetInstance();
            string key = WatermarkText;
            if (key == StringResources.Get(-108791426))
            {
                return localization.Translate(StringResources.Get(-108791500));
            }
            if (key == StringResources.Get(-108791552))
            {
                return localization.Translate(StringResources.Get(-108791103));
            }
            if (key == StringResources.Get(-108791534))
            {
                return localization.Translate(StringResources.Get(-108791078));
            }
            if (key == StringResources.Get(-108791515))
            {
                return localization.Translate(StringResources.Get(-108791051));
            }
            // A WatermarkText matching none of the four keys shows an empty hint, though the box
            // still counts as showing one.
            return string.Empty;
        }
    }
}
