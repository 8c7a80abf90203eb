/*
 * Holds one camera's review outcome: reference, actual and differential images, a difference score
 * against a threshold, and flags set by Accept or Reject, which each mark the entry and record the
 * two view timestamps.
 */
using System;
using System.Drawing;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    public class CameraPositionReportObject
    {

        public bool Skipped = false;
        public bool Marked = false;
        public bool Accepted = false;
        public bool Rejected = false;
        public VideoSourceEntity Cam;
        public bool NoSignal = false;
        public Image ReferenceView;
        public Image ActualView;
        public Image DifferentialView;
        /// <summary>
        /// Difference and Threshold start at -1 and the timestamps at DateTime.MinValue until they
        /// are assigned.
        /// </summary>
        public int Difference = -1;
        public int Threshold = -1;
        public DateTime TimeStampReference = DateTime.MinValue;
        public DateTime TimeStampRightHandView = DateTime.MinValue;

        public CameraPositionReportObject(VideoSourceEntity cam)
        {
            Cam = cam;
        }

        /// <summary>
        /// Reject and Accept both clear Skipped and set Marked; only Reject writes NoSignal, so
        /// Accept leaves any earlier value in place.
        /// </summary>
        public void Reject(bool noSignal, DateTime left, DateTime right)
        {
            Accepted = false;
            Rejected = true;
            Skipped = false;
            Marked = true;
            NoSignal = noSignal;
            TimeStampRightHandView = right;
            TimeStampReference = left;
        }
        public void Accept(DateTime left, DateTime right)
        {
            Accepted = true;
            Rejected = false;
            Skipped = false;
            Marked = true;
            TimeStampRightHandView = right;
            TimeStampReference = left;
        }
    }
}
