using System;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// The running bar a tile shows while it waits for its first picture (BackgroundImageWaiting). Dispose stops it.
    /// </summary>
    public class ActivityBar : UserControl, IDisposable
    {
        private readonly ProgressBar _bar;

        public ActivityBar()
        {
            _bar = new ProgressBar
            {
                IsIndeterminate = true,
                Height = 6,
                Width = 120,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Content = _bar;
        }

        /// <summary>
        /// Whether the bar runs.
        /// </summary>
        public bool IsRunning
        {
            get { return _bar.IsIndeterminate; }
            set { _bar.IsIndeterminate = value; }
        }

        public void Dispose()
        {
            // The indeterminate animation holds a clock; stopping it lets the tile go.
            IsRunning = false;
        }
    }
}
