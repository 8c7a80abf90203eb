using System;

namespace SolneDor.Media.GridObjects
{
    public interface IUpdateNotifier
    {
        /// <summary>
        /// Event callback whenever the provided metadata needs to be update.
        /// </summary>
        Action UpdateNeeded { get; set; }
    }
}
