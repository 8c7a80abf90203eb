namespace Ocularis
{
    /// <summary>
    /// Values are explicit because COM callers see the integers; SuccessWithError = 2 still counts
    /// as logged in.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum LoginResult { Failure = 0, Success = 1, SuccessWithError = 2 }
}
