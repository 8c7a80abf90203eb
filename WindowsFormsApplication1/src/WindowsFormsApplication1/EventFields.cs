/*
 * Holds one event's data as public fields: camera IDs, source, dates, cardholder, reader, alarm,
 * input, PTZ preset and action details, plus an optional image. A second constructor copies
 * another instance field by field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace WindowsFormsApplication1
{
    public class EventFields
    {
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add IDs at once; the copy
        /// constructor swaps it for the source's list.
        /// </summary>
        public List<string> CameraUniqueID = new List<string>();
        public EventSourceType EventSource;
        public DateTime EventDate;
        public DateTime ModifiedEventDate;
        public string EventName = null;
        public Bitmap image = null;
        /// <summary>
        /// Tracked apart from image; nothing here sets it from the bitmap, so callers keep the two
        /// in step.
        /// </summary>
        public bool hasImage = false;
        public int InputID;
        public int CardholderID;
        public string Cardholder_FirstName;
        public string Cardholder_LastName;
        public string Reader_Name;
        public string PhotoFilename;
        public int TrnType;
        public string AlarmName;
        public DateTime AlarmDate;
        public string InputName;
        public int AlarmState;
        public string PTZPreset;
        public string ActionName;
        public string SelectedCamera;
        public DocumentTask.EventType EventType;
        public EventFields()
        { }
        /// <summary>
        /// The copy is shallow: the CameraUniqueID list and the image Bitmap are the same objects
        /// as in the source, so adding a camera ID or changing the bitmap through either instance
        /// shows in both. Every other field is a string, number, enum or DateTime, so changing it
        /// on one instance leaves the other as it was.
        /// </summary>
        public EventFields(EventFields copyEventFields)
        {
            this.EventDate = copyEventFields.EventDate;
            this.ModifiedEventDate = copyEventFields.ModifiedEventDate;
            this.EventName = copyEventFields.EventName;
            this.CardholderID = copyEventFields.CardholderID;
            this.Cardholder_FirstName = copyEventFields.Cardholder_FirstName;
            this.Cardholder_LastName = copyEventFields.Cardholder_LastName;
            this.Reader_Name = copyEventFields.Reader_Name;
            this.PhotoFilename = copyEventFields.PhotoFilename;
            this.TrnType = copyEventFields.TrnType;
            this.AlarmName = copyEventFields.AlarmName;
            this.AlarmDate = copyEventFields.AlarmDate;
            this.InputName = copyEventFields.InputName;
            this.InputID = copyEventFields.InputID;
            this.AlarmState = copyEventFields.AlarmState;
            this.EventSource = copyEventFields.EventSource;
            this.PTZPreset = copyEventFields.PTZPreset;
            this.ActionName = copyEventFields.ActionName;
            this.CameraUniqueID = copyEventFields.CameraUniqueID;
            this.SelectedCamera = copyEventFields.SelectedCamera;
            this.EventType = copyEventFields.EventType;
            this.image = copyEventFields.image;
            this.hasImage = copyEventFields.hasImage;

        }
    }
}
