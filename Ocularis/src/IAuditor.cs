/*
 * Declares the audit logger contract and the numbered user actions it logs, exposed to COM
 * callers.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
	[ComVisible(true)]
	public enum AuditActionTypes
	{
        /// <summary>
        /// Numbering starts at 1, so later members count up by one: ClientSetup is 2 and
        /// OCAdministrator is 25.
        /// </summary>
        Authentication = 1,
        ClientSetup,
        ViewSelection,
        StreamingInfo,
        CircularControl,
        PauseLiveVideo,
        ForwardButton,
        BackwardButton,
        SnapshotButton,
        PTZButton,
        DigitalPTZ,
        OpticalPTZ,
        SpeakerButton,
        MicrophoneButton,
        PanamorphMode,
        CarouselNavigation,
        CameraSelection,
        Hotspot,
        AuxButton,
        BrowseMode,
        BrowseMotionDetection,
        BrowseTimeSlice,
        BrowseExport,
        DeleteBookmarks,
        OCAdministrator,
	};

	[ComVisible(true)]
	public interface IAuditor
	{
		void Start(string hostname);
		/// <summary>
		/// Takes the action as a plain number matching AuditActionTypes values, such as 9 for
		/// SnapshotButton.
		/// </summary>
		void Log(int actionType, string logstring);
		void Log(AuditActionTypes actionType, string logstring);
		void Stop();

        string Create(string userGroup, string user, string sessionID, string machineIP);

        void SetParams(string parameters);
        void SetParams(string userGroup, string user, string sessionID, string machineIP);
	}
}
