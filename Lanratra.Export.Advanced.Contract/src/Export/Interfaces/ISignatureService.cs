namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    /// <summary>
    ///     Provides methods for creating and verifying signatures.
    /// </summary>
    public interface ISignatureService
    {
        /// <summary>
        ///     Generate a signature out off the hashValue of a file.
        /// </summary>
        /// <param name="filePath"> Path to file from which the signature is generated. </param>
        byte[] GenerateSignature(string filePath);

        /// <summary>
        ///     Verifies the signature for a time stamped file.
        /// </summary>
        /// <param name="fileToVerify"> Path to the file from which the signature was generated. </param>
        /// <param name="signFile"> Path to the file which contains the signature. </param>
        /// <returns> Returns wether the signature was verified or not. </returns>
        bool VerifySignature(string fileToVerify, string signFile);
    }
}
