/*
 * Holds one recognition result: plate text, confidence, time, country, optional image data and the
 * plate outline as corner points.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System.Collections.Generic;
    using System.Windows;

    using SolneDor.Base;

    public class LPObject
    {
        public int Confidence;
        public long TimeAsLong;
        public string Text = "";
        /// <summary>
        /// Set by LPObjectCollection.Calculate to the number of entries in that collection that
        /// share this Text.
        /// </summary>
        public int Counting;
        public CountryCode Country = CountryCode.Undefined;
        public object ImageData;
        public List<Point> BoundingBox = new List<Point>();


            public LPObject(string text, int confidence, long time, CountryCode countryCode)
        {
            this.Text = text;
            this.Confidence = confidence;
            this.TimeAsLong = time;
            this.Country = countryCode;
        }

        /// <summary>
        /// Leaves Text empty and Country Undefined.
        /// </summary>
        public LPObject()
        {
            
        }
    }
}
