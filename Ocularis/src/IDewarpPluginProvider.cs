using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// This interface extends IDewarpPluginProvider2, so implementing it requires both the
    /// parameterless and the bIs64Bit overload.
    /// </summary>
    public interface IDewarpPluginProvider : IDewarpPluginProvider2
    {
          /// <summary>
        /// Returns a dictionary of ASSEMBLY-VERSION keys and DLL-PATH values for each dewarp plugin needed by this driver
        /// </summary>
        Dictionary<string, string> GetDewarpPluginFiles();
    }

    /// <summary>
    /// Keys are assembly versions, so two plugins with the same version cannot both be listed.
    /// </summary>
    public interface IDewarpPluginProvider2
    {
        /// <summary>
        /// Returns a dictionary of ASSEMBLY-VERSION keys and DLL-PATH values for each dewarp plugin needed by this driver.
        /// It will be called after a IDewarpPluginProvider check for uniqueness of assembly versions.
        /// NOTE: Not calling this function and only calling IDewarpPluginProvider might be a possibility which should be handled correctly.
        /// </summary>
        /// <returns> Dictionary of ASSEMBLY-VERSION keys and DLL-PATH values for each dewarp plugin needed by this driver</returns>
        Dictionary<string, string> GetDewarpPluginFiles(bool bIs64Bit);

    }
}
