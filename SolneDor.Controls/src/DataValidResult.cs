/*
 * Holds the outcome of a validation check: a flag, a message and an optional title. These are set
 * only through the constructors and read through getter-only properties.
 */
namespace SolneDor.Controls
{
    public class DataValidResult
    {
        private bool _isValidProperty;

        private string _messageProperty;

        private string _title;

        /// <summary>
        /// Message defaults to an empty string and Title stays null.
        /// </summary>
        public DataValidResult(bool isValid)
            : this(isValid, "")
        {           
        }

        /// <summary>
        /// Title stays null here.
        /// </summary>
        public DataValidResult(bool isValid, string message)
        {
            this._isValidProperty = isValid;
            this._messageProperty = message;
        }

        public DataValidResult(bool isValid, string message, string title)
        {
            this._isValidProperty = isValid;
            this._messageProperty = message;
            this._title = title;
        }

        public bool IsValid
        {
            get
            {
                return this._isValidProperty;
            }
        }

        public string Message
        {
            get
            {
                return this._messageProperty;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
        }
    }
}
