/*
 * Represents one unit of recognition work for a single device, in one of three forms chosen by the
 * constructor: a list of plates already read, one still frame, or a series of timestamped images
 * tied to a trigger time. Whoever processes the job reads the buffer, device number and trigger
 * through the read-only properties. FoundPlates and SingleShot are public fields that the
 * constructors set and that can still change afterwards.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System;
    using System.Collections.Generic;

    using SolneDor.VersatileApplicationBase.VaCommon;

    public class Job
    {
        /// <summary>
        /// Null unless the buffer constructor received a non-empty collection.
        /// </summary>
        protected ImageWithTimeStampCollection MyRingBuffer;
        private readonly SolneDor.Base.ILogger _log = SolneDor.Base.LoggerFactory.GetLogger(typeof(Job));
        /// <summary>
        /// Stays -1 when the buffer constructor gets a null or empty collection, because the device
        /// number is only stored in the non-empty branch.
        /// </summary>
        protected int MyDeviceByNumber = -1;
        /// <summary>
        /// 0 for the plate-list constructor and -1 for the single-frame constructor. Otherwise it
        /// holds the caller's trigger time, which is stored even when the buffer is rejected.
        /// </summary>
        private long _trigger = 0;

        public List<LPObject> FoundPlates = new List<LPObject>();
        public SolneDor.Base.MediaFrame SingleShot;

        public Job(int deviceByNumber, LPObject firstItem)
        {
            this.MyDeviceByNumber = deviceByNumber;
            this.FoundPlates.Add(firstItem);
        }

        public Job(SolneDor.Base.MediaFrame singleShot, int deviceByNumber)
        {
            this.SingleShot = singleShot;
            this.MyDeviceByNumber = deviceByNumber;
            this.MyRingBuffer = null;
            this._trigger = -1;
        }

        public Job(ImageWithTimeStampCollection myBuffer, int deviceByNumber, long trigger)
        {
            this._trigger = trigger;
            if (myBuffer != null)
            {
                if (myBuffer.Count > 0)
                {
                    // The log line below reads index 0 and Count - 1 of this new collection,
                    // relying on the Count > 0 check just made.
                    this.MyRingBuffer = new ImageWithTimeStampCollection(myBuffer);
                    this.MyDeviceByNumber = deviceByNumber;
                    try
                    {
                        this._log.Info("", string.Format("Job created from Trigger @[{0:HH:mm:ss.fff}] : [{1}] pics from [{2:HH:mm:ss.fff}] to [{3:HH:mm:ss.fff}]",
                                                     SolneDor.Base.TimeConversion.LongToDateTime(trigger),
                                                     this.MyRingBuffer.Count,
                                                     SolneDor.Base.TimeConversion.LongToDateTime(this.MyRingBuffer[0].TimeStamp),
                                                     SolneDor.Base.TimeConversion.LongToDateTime(this.MyRingBuffer[this.MyRingBuffer.Count - 1].TimeStamp)));
                    }
                    catch (Exception ex)
                    {
                        // A failing log line does not stop construction, because the buffer and
                        // device number are already set.
                        this._log.Error("", ex.Message);
                    }
                }
                else
                {
                    this._log.Warn("", string.Format("ImageCollection was not NULL but empty in Job-Constructor, DeviceNo [{0}] , Trigger [{1} ]", deviceByNumber, trigger));
                }
            }
            else
            {
                this._log.Error("", string.Format("ImageCollection was NULL in Job-Constructor,  DeviceNo [{0}] , Trigger [{1} ]", deviceByNumber, trigger));
            }
        }

        public ImageWithTimeStampCollection Buffer
        {
            get
            {
                return this.MyRingBuffer;
            }
        }

        public int DeviceByNumber
        {
            get
            {
                return this.MyDeviceByNumber;
            }
        }

        public long TsTrigger
        {
            get
            {
                return this._trigger;
            }
        }
    }
}
