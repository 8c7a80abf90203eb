namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    /// <summary>
    /// Releases what an image object holds (its camera and timers) when it leaves its repository.
    /// </summary>
    internal interface IDisposer<in T>
    {
        void Dispose(T item);
    }
}
