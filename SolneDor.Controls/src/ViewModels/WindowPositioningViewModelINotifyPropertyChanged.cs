/*
 * Holds a window's left, top, width, height and state as bindable properties, loads position and
 * size from a WindowBounds configuration object, and writes them back on request. Every setter
 * raises change notification through Set and then calls a virtual store hook that is empty here,
 * so subclasses can persist each change. UpdateConfiguration does nothing until Init has supplied
 * a configuration object.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls.ViewModels
{
    public class WindowPositioningViewModel : ViewModelBase
    {
        private double _windowPositionLeft;
        private double _windowPositionTop;
        private double _windowPositionWidth;
        private double _windowPositionHeight;
        private WindowState _windowState;

        public double WindowPositionLeft
        {
            get { return _windowPositionLeft; }
            set
            {
                // The store hook runs on every assignment, including values Set finds unchanged
                // and the assignments Init makes.
                Set(ref _windowPositionLeft, value);
                StoreNewWindowPositionLeft();
            }
        }

        public double WindowPositionTop
        {
            get { return _windowPositionTop; }
            set
            {
                Set(ref _windowPositionTop, value);
                StoreNewWindowPositionTop();
            }
        }

        public double WindowWidth
        {
            get { return _windowPositionWidth; }
            set
            {
                Set(ref _windowPositionWidth, value);
                StoreNewWindowWidth();
            }
        }

        public double WindowHeight
        {
            get { return _windowPositionHeight; }
            set
            {
                Set(ref _windowPositionHeight, value);
                StoreNewWindowHeight();
            }
        }

        public WindowState WindowState
        {
            get { return _windowState; }
            set
            {
                Set(ref _windowState, value);
                StoreNewWindowState();
            }
        }

        /// <summary>
        /// Mirrors the configuration's Initialized flag at Init time; UpdateConfiguration does not
        /// change it.
        /// </summary>
        public bool Initialized { get; private set; }

        protected virtual void StoreNewWindowPositionLeft()
        {
        }

        protected virtual void StoreNewWindowPositionTop()
        {
        }

        protected virtual void StoreNewWindowWidth()
        {
        }

        protected virtual void StoreNewWindowHeight()
        {
        }

        protected virtual void StoreNewWindowState()
        {
        }

        /// <summary>
        /// Kept by reference, so UpdateConfiguration writes into the same WindowBounds object that
        /// was handed to Init.
        /// </summary>
        private WindowBounds StoredConfigData { get; set; }

        public virtual void Init(WindowBounds conf)
        {
            StoredConfigData = conf;

            Initialized = StoredConfigData.Initialized;
            // An uninitialized configuration leaves all properties at their current values, which
            // are zero for a new instance.
            if (Initialized)
            {
                WindowPositionLeft = StoredConfigData.Left;
                WindowPositionTop = StoredConfigData.Top;
                WindowHeight = StoredConfigData.Height;
                WindowWidth = StoredConfigData.Width;
            }
        }

        public virtual void UpdateConfiguration()
        {
            if (StoredConfigData != null)
            {
                StoredConfigData.Initialized = true;
                // Values are truncated by the int cast, so a left of 120.8 is stored as 120;
                // setting Initialized makes the next Init restore them.
                StoredConfigData.Left = (int)WindowPositionLeft;
                StoredConfigData.Top = (int)WindowPositionTop;
                StoredConfigData.Height = (int)WindowHeight;
                StoredConfigData.Width = (int)WindowWidth;
            }
        }
    }
}
