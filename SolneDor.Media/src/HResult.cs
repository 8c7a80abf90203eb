/*
 * Named integer status codes: zero and one for success results, negative values for failures.
 */
namespace SolneDor.Media
{
    public class HResult
    {
        public const int E_FAIL = -2147467259;
        public const int S_FALSE = 1;
        public const int S_OK = 0;
        public const int E_INVALIDARG = -2147024809;
        public const int E_OUTOFMEMORY = -2147024882;
    }
}
