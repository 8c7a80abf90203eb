using System;
using System.Threading.Tasks;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Queues work on the application's UI dispatcher, as the analytics pages do when a server
    /// event or a reload needs to touch bound properties.
    /// </summary>
    internal static class ApplicationExtensions
    {
        public static Task InvokeAsync(this Application application, Action action)
        {
            return application.Dispatcher.InvokeAsync(action).Task;
        }
    }
}
