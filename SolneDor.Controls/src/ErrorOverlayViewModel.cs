/*
 * Holds the background image, message and code text for an error overlay as dependency properties
 * that bindings can follow. Each setter re-runs itself on the object's dispatcher when called from
 * another thread, so SetError and LoadBackground can be called from worker threads.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls
{
    public class ErrorOverlayViewModel : DependencyObject
    {
        public static readonly DependencyProperty ErrorBackgroundImageProperty =
        DependencyProperty.Register("ErrorBackgroundImage", typeof(BitmapImage), typeof(ErrorOverlayViewModel),
            new UIPropertyMetadata());

        public BitmapImage ErrorBackgroundImage
        {
            get => (BitmapImage)GetValue(ErrorBackgroundImageProperty);
            set
            {
                // Off the owning thread, the assignment is replayed synchronously through
                // Dispatcher.Invoke, where CheckAccess succeeds and SetValue runs.
                if (!CheckAccess())
                    Dispatcher.Invoke(() => ErrorBackgroundImage = value);
                else
                    SetValue(ErrorBackgroundImageProperty, value);
            }
        }

        /// <summary>
        /// Until set, ErrorText reads this default message, while ErrorCode defaults to empty.
        /// </summary>
        public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register("ErrorText",
            typeof(string), typeof(ErrorOverlayViewModel), new UIPropertyMetadata("Error -1: Unknown error"));

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set
            {
                if (!CheckAccess())
                    Dispatcher.Invoke(() => ErrorText = value);
                else
                    SetValue(ErrorTextProperty, value);
            }
        }

        public static readonly DependencyProperty ErrorCodeProperty = DependencyProperty.Register("ErrorCode",
            typeof(string), typeof(ErrorOverlayViewModel), new UIPropertyMetadata(""));

        public string ErrorCode
        {
            get => (string)GetValue(ErrorCodeProperty);
            set
            {
                if (!CheckAccess())
                    Dispatcher.Invoke(() => ErrorCode = value);
                else
                    SetValue(ErrorCodeProperty, value);
            }
        }

        public ErrorOverlayViewModel()
        {
        }

        public void SetError(Base.Error err)
        {
            // A null error clears both texts; an error whose Number is 5 gives the code text
            // "Errorcode: 5".
            if (err != null)
            {
                ErrorText = err.ToString();
                ErrorCode = $"Errorcode: {err.Number}";
            }
            else
            {
                ErrorText = String.Empty;
                ErrorCode = String.Empty;
            }
        }

        public void LoadBackground(Uri uriImage)
        {
            var bitmap = new BitmapImage();

            bitmap.BeginInit();
            bitmap.UriSource = uriImage;
            // OnLoad loads the whole image into memory during EndInit, and Freeze then lets the
            // bitmap be handed across threads to the setter.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();

            ErrorBackgroundImage = bitmap;
        }
    }
}
