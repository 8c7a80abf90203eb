namespace SolneDor.Base
{
    /// <summary>
    /// Identifier of a media blob (image) stored on the server, kept as its numeric id.
    /// </summary>
    public enum BlobID : long
    {
    }
}
