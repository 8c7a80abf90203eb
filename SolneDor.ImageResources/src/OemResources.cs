using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneDor.ImageResources
{
    /// <summary>This class provides company (OEM) specific image resources. 
    /// By default the standard resources are loaded.
    /// </summary>
    public static class OemResources
    {
        /// <summary>
        /// Gets the Window's Icon
        /// </summary>
        public static ImageSource WindowIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the SplashScreen's background image
        /// </summary>
        public static ImageSource SplashScreenBackground
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the Login ClientLogo
        /// </summary>
        public static ImageSource ClientLogo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the ClientLogo under the name that the PDF export reads it by.
        /// </summary>
        public static ImageSource SplashScreenLogo => ClientLogo;

        /// <summary>
        /// Gets the Login Button
        /// </summary>
        public static ImageSource SplashScreenLoginButton
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the background image of the player waiting for data from the server.
        /// </summary>
        public static ImageSource BackgroundImageWaiting
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the dark background image of the player waiting for data from the server.
        /// </summary>
        public static ImageSource BackgroundDarkImageWaiting
        {
            get;
            set;
        }

        ///<summary>
        /// Gets a value indicating whether the OEM version.
        ///</summary>
        public static bool IsOemVersion
        {
            get;
            set;
        }

        /// <summary>Static constructor. Ensures that an application exists
        /// and loads the resources.
        /// </summary>
        static OemResources()
        {
            if (Application.Current == null) { new Application(); }
            Init();
        }


        private static void Init()
        {
            // Any load failure is swallowed, and every property assigned after the failing one
            // stays null; callers must handle null images.
            try
            {
                // Frame 0 is the first image stored in the ico file.
                WindowIcon =
                    new IconBitmapDecoder(
                        new Uri("pack://application:,,,/SolneDor.ImageResources;component/Images/Logo.ico"),
                        BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0];
                // These BitmapImage instances are not frozen and use the default cache option, so
                // they belong to the thread that ran the static constructor.
                SplashScreenLoginButton =
                    new BitmapImage(
                        new Uri("pack://application:,,,/SolneDor.ImageResources;component/Images/login_button.png"));
                ClientLogo =
                    new BitmapImage(
                        new Uri("pack://application:,,,/SolneDor.ImageResources;component/Images/LanratraVMS_Logo_512x512.png"));
                SplashScreenBackground =
                    new BitmapImage(
                        new Uri("pack://application:,,,/SolneDor.ImageResources;component/Images/hg_login.png"));

                BackgroundImageWaiting =
                    new BitmapImage(new Uri("pack://application:,,,/SolneDor.ImageResources;component/Images/background-logo.png"));

                BackgroundDarkImageWaiting =
                   new BitmapImage(new Uri("pack://application:,,,/SolneDor.ImageResources;component/Images/backgroundDark-logo.png"));
            }
            catch (Exception)
            {
            }
            // This is reached whether or not loading succeeded, so the default resources always
            // report a non-OEM version until a setter changes it.
            IsOemVersion = false;
        }
    }
}
