/*
 * Pairs an Error with a return value. The constructors without a value leave ReturnValue at
 * default(T), and the value-only constructor sets Error.OK.
 */
namespace SolneDor.Base
{
    public class MethodResult<T>
    {
        public Error Result;
        public T ReturnValue;

        public bool IsOK()
        {
            return Result == Error.OK;
        }

        public MethodResult(Error result)
        {
            Result = result;
            ReturnValue = default(T);
        }

        public MethodResult(Error result, T returnValue)
        {
            Result = result;
            ReturnValue = returnValue;
        }

        public MethodResult(T returnValue)
        {
            Result = Error.OK;
            ReturnValue = returnValue;
        }

        /// <summary>
        /// Lets a result stand where an Error is expected; a null MethodResult converts to
        /// Error.Unknown instead of throwing.
        /// </summary>
        public static implicit operator Error(MethodResult<T> methodResult)
        {
            if (methodResult == null)
                return Error.Unknown;

            return methodResult.Result;
        }

        public void Deconstruct(out Error error, out T returnValue)
        {
            error = Result;
            returnValue = ReturnValue;
        }
    }
}
