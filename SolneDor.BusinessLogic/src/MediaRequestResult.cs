/*
 * Pairs an Error with the 16-bit transaction id of a media request.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public struct MediaRequestResult
    {
        public Error Error;
        public ushort TransactionID;

        public MediaRequestResult(Error error, ushort transactionID)
        {
            Error = error;
            TransactionID = transactionID;
        }
    }
}
