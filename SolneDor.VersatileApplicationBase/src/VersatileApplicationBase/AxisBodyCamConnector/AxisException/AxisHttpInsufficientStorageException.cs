namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;

/// <summary>
/// Exception towards the Axis Body Cam to throw http status code InsufficientStorage to the Body Cam
/// </summary>
public class AxisHttpInsufficientStorageException : AxisHttpException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AxisHttpInsufficientStorageException" /> class
    /// </summary>
    public AxisHttpInsufficientStorageException(string message) : base(AxisHttpStatusCode.INSUFFICIENT_STORAGE, message)
    {
    }
}
