/*
 * Holds one unit of work for a device, built from one of three sources: a first plate reading, a
 * single frame, or a copy of a frame buffer around a trigger time. Each constructor fills only its
 * own fields and the rest keep their defaults, so Buffer is null for both other kinds of job, and
 * TsTrigger is 0 for a plate-based job and -1 for a single-shot job.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Summary description for Job.
    /// </summary>
    public class Job
    {
        protected ImageWithTimeStampCollection MyRingBuffer;
        private long Trigger;
        /// <summary>
        /// Stays -1 until a constructor assigns a device; the buffer constructor assigns it only
        /// when the buffer has frames.
        /// </summary>
        protected int MyDeviceByNumber = -1;

        private Logger Log = LoggerFactory.GetLogger(typeof (Job));

        public MediaFrame SingleShot;

        public ImageWithTimeStampCollection Buffer
        {
            get { return MyRingBuffer; }
        }
        public int DeviceByNumber
        {
            get { return MyDeviceByNumber; }
        }
        public long TsTrigger
        {
            get { return Trigger; }
        }
        /// <summary>
        /// Plate readings gathered for this job; the plate constructor seeds it with its first
        /// reading.
        /// </summary>
        public List<LPObject> FoundPlates = new List<LPObject>(); 

        public Job(int deviceByNumber, LPObject firstItem)
        {
            MyDeviceByNumber = deviceByNumber;
            FoundPlates.Add(firstItem);  
        }

        public Job(MediaFrame singleShot, int deviceByNumber)
        {
            SingleShot = singleShot;
            MyDeviceByNumber = deviceByNumber;
            MyRingBuffer = null;
            Trigger = -1;
        }

        public Job(ImageWithTimeStampCollection myBuffer, int deviceByNumber, long trigger)
        {
            Trigger = trigger;
            // For a null or empty buffer only a message is logged: Buffer stays null and
            // DeviceByNumber stays -1, while TsTrigger is still set.
            if (myBuffer != null)
            {
                if (myBuffer.Count > 0)
                {
                    // Copies the buffer, so frames later added to or trimmed from the live buffer
                    // do not change the job's frame set.
                    MyRingBuffer = new ImageWithTimeStampCollection(myBuffer);
                    MyDeviceByNumber = deviceByNumber;
                    // The log line reads the timestamps of the first and last frame; a failure
                    // while building it is logged and does not stop construction.
                    try
                    {
                        Log.Info("", $"Job created from Trigger @[{TimeConversion.LongToDateTime(trigger).ToString("HH:mm:ss.fff")}] : [{MyRingBuffer.Count}] pics from [{TimeConversion.LongToDateTime(MyRingBuffer[0].TimeStamp).ToString("HH:mm:ss.fff")}] to [{TimeConversion.LongToDateTime(MyRingBuffer[MyRingBuffer.Count - 1].TimeStamp).ToString("HH:mm:ss.fff")}]");
                    }
                    catch (Exception e)
                    {
                        Log.Error("", e.Message);
                    }
                }
                else
                {
                    Log.Warn("", $"ImageCollection was not NULL but empty in Job-Constructor, DeviceNo [{deviceByNumber}] , Trigger [{trigger} ]");
                }
            }
            else
            {
                Log.Error("", $"ImageCollection was NULL in Job-Constructor,  DeviceNo [{deviceByNumber}] , Trigger [{trigger} ]");
            }
        }
    }
}
