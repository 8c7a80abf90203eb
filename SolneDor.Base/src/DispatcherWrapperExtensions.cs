/*
 * Runs code on the dispatcher's thread. When CheckAccess says the caller is already on it, the
 * delegate is called directly; otherwise it is marshalled with Invoke or, for
 * BeginExecuteOnUiThread, with BeginInvoke.
 */
using System;

namespace SolneDor.Base
{
    public static class DispatcherWrapperExtensions
    {
        public static object ExecuteOnUiThread(this IDispatcherWrapper dispatcher, Delegate method, params object[] args)
        {
            if (!dispatcher.CheckAccess())
            {
                return dispatcher.Invoke(method, args);
            }

            return CallDirect(method, args);
        }

        public static void ExecuteOnUiThread(this IDispatcherWrapper dispatcher, Action method)
        {
            if (dispatcher.CheckAccess())
            {
                method();
            }
            else
            {
                dispatcher.Invoke(method);
            }
        }

        /// <summary>
        /// On the dispatcher's own thread the action runs synchronously before this returns; only
        /// calls from other threads are queued.
        /// </summary>
        public static void BeginExecuteOnUiThread(this IDispatcherWrapper dispatcher, Action method)
        {
            if (dispatcher.CheckAccess())
            {
                method();
            }
            else
            {
                dispatcher.BeginInvoke(method);
            }
        }

        private static object CallDirect(Delegate method, params object[] args)
        {
            // DynamicInvoke wraps any exception from the method in a TargetInvocationException and
            // checks argument count and types only at run time.
            return method.DynamicInvoke(args);
        }
    }
}
