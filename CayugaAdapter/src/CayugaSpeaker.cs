/*
 * Exposes a camera's audio output as a talk-back speaker device. A caller first calls BeginTalk,
 * which fetches the parent camera's agent and starts a talk session on it. SendAudioData then
 * forwards each buffer through that same agent, and EndTalk stops the session on it. The agent
 * kept by BeginTalk is the state linking these three calls, so audio sent before BeginTalk, or
 * when the camera has no agent, is dropped without error. All the URL getters derive from the ID
 * that the camera's adapter assigns.
 */
using System.Runtime.InteropServices;
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;

using AudioCodec = Ocularis.Codecs.AudioCodec;

namespace CayugaAdapter
{
    [ComVisibleAttribute(true)]
    public class CayugaSpeaker : ISpeaker, ISpeaker2, IPrivilegeProvider
    {
        internal LightweightEntity _lwEntity = null;
        internal CayugaCamera _parentCamera = null;
        private CameraAgent _playbackAudioCameraAgent = null;
        private byte[] _audioInData = null;
        private CameraAgent _cameraAgent = null;
        private string m_strGUID;
        private string m_strDisplayName;

        private object _syncLock = new object();
        public void BeginTalk()
        {
            if (_parentCamera == null) return;
            // Stored so that SendAudioData and EndTalk reuse the agent the session was started on.
            _cameraAgent = _parentCamera.GetCameraAgent();
            if (_cameraAgent == null) return;
            Error error = _cameraAgent.StartTalking(startTalkingToCamCallback);
        }

        public void EndTalk()
        {
            if (_parentCamera == null) return;
            if (_cameraAgent == null) return;
            Error error = _cameraAgent.StopTalking(startTalkingToCamCallback);
        }

        public void SendAudioData(byte[] audioBytes)
        {
            // The lock keeps storing the buffer and sending it together when several threads push
            // audio.
            lock (_syncLock)
            {
                _audioInData = audioBytes;

                if (_audioInData == null) return;
                if (_cameraAgent == null) return;

                _cameraAgent.SendAudioData(_audioInData, SolneDor.Base.MediaCodec.G711µLaw);
            }
        }

        private void startTalkingToCamCallback(Error error)
        {
            // for status messages
        }

        public string GetURL()
        {
            return GetLiveUrl();
        }
        public string GetDisplayName()
        {
            // Falls back to the parent camera's name when no entity was set, so in that case the
            // parent must be non-null.
            if (_lwEntity != null)
                return _lwEntity.Name + "[ Speaker ]";
            else
                return _parentCamera.GetDisplayName() + " [ Speaker ]";
        }

        public string GetID()
        {
            return _parentCamera._adapter.CreateSpeakerID(this);
        }

        [ComVisible(false)]
        public AudioCodec GetCodec()
        {
            return AudioCodec.G711Alaw;
        }

        #region IDevice
        public bool HasDirectAccess()
        {
            return false;
        }
        public string GetDirectAccessUrl()
        {
            return "";
        }

        // IStreamer
        public bool HasLive()
        {
            return true;
        }
        public bool HasPlayback()
        {
            return false;
        }
        public string GetLiveUrl()
        {
            // The playback and timeline URLs both resolve to this live form: the prefix followed
            // by the adapter-assigned ID.
            return "cayugaspeaker://" + GetID();
        }
        public string GetPlaybackUrl()
        {
            return GetLiveUrl();
        }
        public string GetOcsUrl()
        {
            return ("ocsguid://" + m_strGUID);
        }
        public string GetTimelineUrl()
        {
            return GetLiveUrl();
        }

        public string GetString(string key)
        {
            return (null);
        }

        public int GetValue(string key)
        {
            return 0;
        }
        #endregion
    }
}
