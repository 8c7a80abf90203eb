/*
 * File-name constants for export files: extensions for compressed, uncompressed and config files,
 * plus fixed metadata names.
 */
namespace Lanratra.Export.Contract
{
    public class Constants
    {
        public const string COMPRESSED_FILE_EXTENSION = ".qex";
        public const string UNCOMPRESSED_FILE_EXTENSION = ".avi";
        public const string EXPORT_CONFIG_FILE_EXTENSION = ".qec";

        public const string META_DATA_FILE_NAME = "export.metadata";
        /// <summary>
        /// Equals META_DATA_FILE_NAME followed by SIGN_FILE_EXTENSION.
        /// </summary>
        public const string META_DATA_SIGN_FILE_NAME = "export.metadata.sign";

        public const string SIGN_FILE_EXTENSION = ".sign";
    }
}
