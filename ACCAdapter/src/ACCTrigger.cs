/*
 * Fires a camera's manual trigger as a 1000 ms pulse and names the trigger after its owning
 * camera.
 */
using Ocularis;
using VAPIXDriver;

namespace ACCAdapter
{
    internal class ACCTrigger : ITrigger
    {
        #region ITrigger Members
        public ACCCamera _acccam;
        /// <summary>
        /// trigger camera (1000ms) via the manual trigger
        /// </summary>
        public void Trigger()
        {
            _acccam._cam.IO.SetManualTrigger("/1000\\");
        }
        #endregion

        #region IDevice Members

        public string GetID()
        {
            // The camera's ID plus a fixed suffix keeps this ID unique per camera.
            return _acccam.GetID() + "_manual_trigger";
        }

        public string GetDisplayName()
        {
            return "Manual Trigger";
        }
        #endregion
    }
}
