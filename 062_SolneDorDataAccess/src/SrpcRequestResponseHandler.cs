using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class SrpcRequestResponseHandler
    {
        /// <summary>
        /// Carries one result from the receiving thread to the waiting caller, bounded by the
        /// timeout.
        /// </summary>
        private BlockingContainer<MethodResult<GObject>> _resultContainer;

        public GObject Request;
        public VmsTimeout Timeout;
        public bool FireAndForget;

        public SrpcRequestResponseHandler(GObject req, bool fireAndForget, VmsTimeout timeout)
        {
            this.Request = req;
            this._resultContainer = new BlockingContainer<MethodResult<GObject>>(timeout);
            Timeout = timeout;
            this.FireAndForget = fireAndForget;
        }

        /// <summary>
        /// Blocks until SetResult supplies a value or the container's timeout ends.
        /// </summary>
        public MethodResult<GObject> GetResultWhenAvailable()
        {
            return _resultContainer.GetValueWhenAvailable();
        }

        public void SetResult(MethodResult<GObject> result)
        {
            _resultContainer.Content = result;
        }

        public bool CanRead()
        {
            return _resultContainer.CanRead();
        }

        public bool CanWrite()
        {
            return _resultContainer.CanWrite();
        }
    }
}
