namespace SolneDor.Base
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///   Provides IEnumerable extensions
    /// </summary>
    public static class IEnumerableExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Simple ForEach extensio method
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="action">
        /// The action on one source value.
        /// </param>
        /// <typeparam name="T">
        /// Source type
        /// </typeparam>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Runs eagerly. A null source or action throws, and an exception from action stops the
            // loop. On a List, the List instance ForEach is called instead.
            foreach (T t in source)
            {
                action(t);
            }
        }
        #endregion
    }
}
