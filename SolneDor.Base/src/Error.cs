using System;
using System.Globalization;
using SolneDor.TextResources;

namespace SolneDor.Base
{
    /// <summary>
    /// Result of an operation: wraps an <see cref="ErrorCode"/>. <see cref="OK"/> (0) is success;
    /// two errors are equal when their codes are equal.
    /// </summary>
    public class Error
    {
        public static readonly Error OK = new Error(ErrorCode.OK);
        public static readonly Error NoError = OK;
        public static readonly Error ERROR_OK = OK;
        public static readonly Error Unknown = new Error(ErrorCode.Unknown);
        public static readonly Error Exception = new Error(ErrorCode.Exception);
        public static readonly Error STD_ERR_COM_BADRESPONSE = new Error(ErrorCode.SRPCResponseNotValid);
        public static readonly Error STD_ERR_METH_NOT_IMPL = new Error(ErrorCode.NotImplemented);
        public static readonly Error RETURN_VALUE_MISSING = new Error(ErrorCode.ResponseIsNull);
        public static readonly Error E_ACSPLUGIN_GET_IMG_FAILED = new Error(ErrorCode.E_ACSPLUGIN_GET_IMG_FAILED);
        public static readonly Error E_JPEG_CONVERSION_FAILED = new Error(ErrorCode.E_JPEG_CONVERSION_FAILED);
        public static readonly Error Cameras_NoCameraRetrieved = new Error(ErrorCode.Cameras_NoCameraRetrieved);
        public static readonly Error UserUnknown = new Error(ErrorCode.CoreCallingUserUnknown);
        public static readonly Error WrongPassword = new Error(ErrorCode.CorePasswordWrong);
        public static readonly Error UserSaltMissing = new Error(ErrorCode.UserSaltMissing);
        public static readonly Error ExportedFilesLocked = new Error(ErrorCode.ExportedFilesLocked);
        public static readonly Error CannotCreateXpTempDir = new Error(ErrorCode.CannotCreateXpTempDir);
        public static readonly Error CannotAccessXpTempDir = new Error(ErrorCode.CannotAccessXpTempDir);
        public static readonly Error NoXpTempDir = new Error(ErrorCode.NoXpTempDir);

        /// <summary>
        /// A bare error is not OK: it stands for a failure whose cause is unknown.
        /// </summary>
        public Error() : this(ErrorCode.Unknown)
        {
        }

        public Error(ErrorCode code)
        {
            Code = code;
        }

        public Error(int code) : this((ErrorCode)code)
        {
        }

        public Error(Error error) : this(error == null ? ErrorCode.Unknown : error.Code)
        {
        }

        public ErrorCode Code { get; }

        /// <summary>The code as a number.</summary>
        public int Number
        {
            get { return (int)Code; }
        }

        public bool IsOK
        {
            get { return Code == ErrorCode.OK; }
        }

        /// <summary>
        /// True if the code lies between min and max, both included.
        /// </summary>
        public bool IsInRange(int min, int max)
        {
            return Number >= min && Number <= max;
        }

        public static bool operator ==(Error left, Error right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            return left.Code == right.Code;
        }

        public static bool operator !=(Error left, Error right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is Error other && other.Code == Code;
        }

        public override int GetHashCode()
        {
            return (int)Code;
        }

        /// <summary>
        /// The error's text in the given culture (null: the current one) and its number, e.g.
        /// "... (-20220)". The text is the resource "Error_" plus the number without sign; where
        /// there is none, the description of the area that the number belongs to.
        /// </summary>
        public string ToStringWithCulture(CultureInfo culture)
        {
            if (!TextResourceHelper.TryGetValueForPrefixWithNumber(culture, "Error_", Math.Abs((long)Number), out string text))
            {
                text = ErrorRange.GetErrorRangeDescription(Number, culture);
            }
            return string.Format("{0} ({1})", text, Number);
        }

        public override string ToString()
        {
            return ToStringWithCulture(null);
        }
    }
}
