using System;
using SolneDor.Base;
using SolneDor.Media.GSSFClasses;

namespace SolneDor.Controls
{
    public partial class ApplicationViewModel
    {
        /// <summary>
        /// With the command line's preload flag, the generic sample source filter (the DirectShow
        /// source that feeds the cameras' frames to the renderers) is loaded once at start, so the
        /// first camera does not wait for it; where it is not installed, that is logged.
        /// </summary>
        private void PreloadGenericSourceFilter()
        {
            if (!CommandLineArguments.Current.PreloadGenericSourceFilter)
            {
                return;
            }
            try
            {
                new GenericSampleSourceFilter();
            }
            catch (Exception e)
            {
                Log.Info(nameof(PreloadGenericSourceFilter), e.Message);
            }
        }
    }
}
