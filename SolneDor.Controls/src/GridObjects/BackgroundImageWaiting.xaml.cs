/*
 * A loading-indicator user control that merges shared style resources into its own dictionary
 * before building its XAML content, and on disposal releases the embedded ActivityBarCtrl.
 * Disposal is guarded by a flag, so calling Dispose several times disposes the child control once.
 */
using System;
using System.Windows.Controls;
using SolneDor.Controls.GridObjects;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    ///     Interaction logic for BackgroundImageWaiting.xaml
    /// </summary>
    public partial class BackgroundImageWaiting : UserControl, IDisposable
    {
        #region Fields

        private bool _disposed;

        #endregion


        #region Methods

        public BackgroundImageWaiting()
        {
            // Styles are added before InitializeComponent, so resources in place when the XAML
            // content is built can be found by its lookups.
            Resources.AddStyleResources();
            InitializeComponent();
        }

        #region IDisposable Members

        /// <summary>
        ///     Frees the used resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set before the child is disposed, so any later call returns at the guard
            // above.
            _disposed = true;
            ActivityBarCtrl.Dispose();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        ///     Frees the used resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization keeps the runtime from queuing this instance for a
            // finalizer pass after explicit disposal.
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
