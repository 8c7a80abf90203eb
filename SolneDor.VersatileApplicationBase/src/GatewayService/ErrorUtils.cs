/*
 * Fills an error code and description pair from an ErrorCode. Two codes get fixed English text.
 * Every other code uses the Error object's text, localized when a culture is given and falling
 * back to plain ToString for a null culture.
 */
using System.Globalization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Utillities for Error Handling
    /// </summary>
    public class ErrorUtils
    {
        /// <summary>
        /// The numeric code is always the enum's value. Only the description depends on the case.
        /// </summary>
        public static void SetError( out int errorCode, out string errorDescription, ErrorCode error, CultureInfo culture )
        {
            errorCode = (int)error;
            var errorCodeObject = new Error( errorCode );
            switch (error)
            {
                // These two messages are fixed English strings and ignore culture.
                case ErrorCode.SD_NO_VALID_USER_CREDENTIALS:
                    errorDescription = "No valid user credentials";
                    break;
                case ErrorCode.CLIENTSERVICE_NOT_CONNECTED:
                    errorDescription = "GatewayService lost connection to server, please try again later.";
                    break;
                default:
                    if(culture != null)
                    {
                        errorDescription = errorCodeObject.ToStringWithCulture( culture );
                    }
                    else
                    {
                        errorDescription = errorCodeObject.ToString();
                    }
                    break;
            }
        }
    }
}
