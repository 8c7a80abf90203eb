/*
 * Two-value switch choosing whether file handling imports or exports.
 */
namespace SolneDor.Controls
{
    public enum FileHandlingMode { IMPORT, EXPORT }
}
