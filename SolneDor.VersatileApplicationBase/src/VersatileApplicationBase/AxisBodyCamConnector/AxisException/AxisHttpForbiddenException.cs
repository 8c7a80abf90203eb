namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;

/// <summary>
/// Exception towards the Axis Body Cam to throw http status code Forbidden to the Body Cam
/// </summary>
public class AxisHttpForbiddenException : AxisHttpException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AxisHttpForbiddenException" /> class
    /// </summary>
    public AxisHttpForbiddenException(string message) : base(AxisHttpStatusCode.FORBIDDEN, message)
    {
    }
}
