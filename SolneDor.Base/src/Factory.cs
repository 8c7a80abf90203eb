using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Simple Factory to be used by an IoC container after registering custom implementations, which implement T.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Factory<T> : IFactory<T>
    {
        /// <summary>
        /// Called on every Create, so each call yields whatever the function returns, fresh or
        /// shared.
        /// </summary>
        private readonly Func<T> _createFunction;

        public Factory(Func<T> createFunction)
        {
            _createFunction = createFunction;
        }

        public T Create()
        {
            return _createFunction();
        }
    }
}
