using System;

namespace OCAdapter
{
    /// <summary>
    /// An event a camera raised, as the base reported it.
    /// </summary>
    public class OCCameraEvent
    {
        private readonly CameraEventMessage _message;

        internal OCCameraEvent(CameraEventMessage message)
        {
            _message = message;
        }

        public string CameraID { get { return _message.CameraID; } }
        public string Name { get { return _message.Name; } }
        public DateTime OccurredTime { get { return _message.Occurred; } }
        public int GetEventCode() { return _message.Code; }
        public string GetName() { return _message.Name; }
    }
}
