using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// General result for calling a service.
    /// Must contain an error code.
    /// Can contain one result as a <c>GObject</c>.
    /// </summary>
    public class SrpcResult
    {
        #region Data

        public Error Err;
        public GObject GObj;

        #endregion

        #region Constructors
        //-----------------------------------------------------------------------
        /// <summary>
        /// Constructor that generates a result object with an unknown error.
        /// Call IsSuccess() to check if there is no error.
        /// </summary>
        //-----------------------------------------------------------------------
        public SrpcResult() : this(Error.Unknown, null)
        { }

        //-----------------------------------------------------------------------
        /// <summary>
        /// Constructor that generates a result object with just an error.
        /// Call IsSuccess() to check if there is no error.
        /// </summary>
        /// <param name="errorNumber"></param>
        //-----------------------------------------------------------------------
        public SrpcResult(int errorNumber) : this(new Error(errorNumber), null)
        { }

        //-----------------------------------------------------------------------
        /// <summary>
        /// Constructor for a successful result.
        /// Error.OK and a result are assumed.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        //-----------------------------------------------------------------------
        public SrpcResult(GObject result) : this(Error.OK, result)
        { }

        //-----------------------------------------------------------------------
        /// <summary>
        /// Generic constructor that takes error and result.
        /// </summary>
        /// <param name="error"></param>
        /// <param name="result"></param>
        //-----------------------------------------------------------------------
        private SrpcResult(Error error, GObject result)
        {
            this.Err = error;
            this.GObj = result;
        }
        #endregion



        //-----------------------------------------------------------------------
        /// <summary>
        /// Returns whether this is a success or not.
        /// </summary>
        /// <returns>
        /// True if this is a success.
        /// </returns>
        //-----------------------------------------------------------------------
        public bool IsSuccess()
        {
            // Zero and positive numbers count as success; only negative numbers are errors.
            return Err.Number >= 0;
        }

    } // SrpcResult

}
