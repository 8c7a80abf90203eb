/*
 * Supplies a new Bosch dewarper per call; it is virtual so subclasses can substitute another.
 */
using Bosch_GPUDewarperAIO_dotNet;

namespace SolneDor.Media.Dewarpers
{
    public class BoschAioProvider
    {
        public virtual DSDK_AIO GetDewarper()
        {
            return new DSDK_AIO(false);
        }
    }
}
