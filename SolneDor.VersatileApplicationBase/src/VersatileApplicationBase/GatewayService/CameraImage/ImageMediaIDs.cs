namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    /// <summary>Media IDs of the images the gateway shows in place of a camera image.</summary>
    internal static class CameraResources
    {
        /// <summary>The background logo (media 11004), shown when a camera gives no image.</summary>
        public const long E11004_SolneDorBackgroundLogo = 11004;
    }

    /// <summary>The same media IDs, as the archive image handler names them.</summary>
    internal enum VsdkImages : long
    {
        SolneDorBackground = CameraResources.E11004_SolneDorBackgroundLogo
    }
}
