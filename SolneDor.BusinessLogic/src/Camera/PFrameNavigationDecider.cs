/*
 * Decides whether a jump in playback should navigate by P-frames. It compares the GOP duration,
 * divided by a multiplier, with the requested precision. Configuration flags can switch the
 * feature off or force it on. The multiplier starts at 2 and grows for long GOPs and high
 * resolutions when GOP info is available. AdjustPrecisionOnCount can raise the precision to
 * long.MaxValue beforehand. In that case UsePFrameNavigation returns false for any nonzero
 * gopTime, unless the configuration forces P-frame navigation on or the goto mode is None.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;

using System;

namespace SolneDor.BusinessLogic.Camera
{
    public class PFrameNavigationDecider
    {
        private readonly Func<IGopInfo> _getGopInfo;

        public PFrameNavigationDecider(Func<IGopInfo> getGopInfoFunc)
        {
            _getGopInfo = getGopInfoFunc;
        }

        public static void AdjustPrecisionOnCount(long count, ref long precision)
        {
            if (ConfigurationManager.Conf.UsePFrameNavigationAlways)
            {
                return;
            }

            if (count > 4 && precision > 1)
            {
                // For example, a count of 5 with precision 2 becomes long.MaxValue, while a count
                // of 4 or a precision of 1 is left unchanged.
                precision = long.MaxValue;
            }
        }

        public bool UsePFrameNavigation(long gopTime, long precision,  GotoMode gotoMode)
        {
            if (gotoMode == GotoMode.None)
                return false;
            if (!ConfigurationManager.Conf.UsePFrameNavigation)
                return false;
            if (ConfigurationManager.Conf.UsePFrameNavigationAlways)
                return true;
          
            int multiplier = 2;
            // A null delegate or null GOP info leaves the multiplier at 2.
            var gopInfo = _getGopInfo?.Invoke();
            if (gopInfo != null)
            {
                //If no Gop Info just use x2
                if (gopInfo.GopLength > 31)
                {
                    // A GOP length of 50 above 1080p gives 2 + 1 + 1 + 1 = 5.
                    multiplier++;
                }

                if (gopInfo.GopLength > 45)
                {
                    multiplier++;
                }

                if (gopInfo.Resolution.IsHigherThanResolution(CameraResolution.HD_1080p))
                {
                    multiplier++;
                }
            }

            // A gopTime of 2000 with multiplier 2 gives 1000. A precision of 1000 returns false
            // and 999 returns true. A gopTime of 0 always reaches true.
            if (gopTime != 0 && ((gopTime / multiplier) <= precision))
                return false;
            
            return true;
        }
    }
}
