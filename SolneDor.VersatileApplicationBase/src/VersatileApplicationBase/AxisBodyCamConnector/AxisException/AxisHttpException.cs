using System;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;

/// <summary>
/// Exception towards the Axis Body Cam to throw prepared http status codes to the Body Cam
/// </summary>
public class AxisHttpException : Exception
{
    /// <summary>
    /// Http status code to use in the root handler
    /// </summary>
    public AxisHttpStatusCode StatusCode { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AxisHttpException" /> class
    /// </summary>
    protected AxisHttpException(AxisHttpStatusCode statusCode, string message) : base(message)
    {
        // The root handler writes this code and the message back to the camera.
        StatusCode = statusCode;
    }
}
