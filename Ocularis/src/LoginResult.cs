/*
 * Login outcome with three values, and every other name is an alias of 0, 1 or 2. Aliases
 * therefore compare equal; for example, Login_OK, Success and Correct are all 1.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum LoginResult { Failure = 0, Success = 1, SuccessWithError = 2,
        // the adapters' spellings of the same results
        Fail_Login = Failure, Failed = Failure, Login_OK = Success, Succeeded = Success,
        Fail_Err = Failure, Incorrect = Failure, Correct = Success, Successful = Success,
        Fail = Failure, failed = Failure, SuccessWITHERROR = SuccessWithError }
}
