namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;

/// <summary>
/// Exception towards the Axis Body Cam to throw http status code Unauthorized to the Body Cam
/// </summary>
public class AxisUnauthorizedException : AxisHttpException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AxisUnauthorizedException" /> class
    /// </summary>
    public AxisUnauthorizedException(string message) : base(AxisHttpStatusCode.UNAUTHORIZED, message)
    {
    }
}
