/*
 * Pairs a dialog result with the text entered, set together or left at defaults.
 */
namespace SolneDor.Base
{
    public class InputResult
    {
        public VmsDialogResult Result;
        public string Input;

        public InputResult()
        { }

        public InputResult(VmsDialogResult result, string input)
        {
            Result = result;
            Input = input;
        }
    }
}
