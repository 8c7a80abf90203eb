/*
 * Describes plate readings and picks the most frequent reading in a set. LPObject holds one
 * reading's text, country, confidence, time and bounding points. LPObjectCollection stores
 * readings without merging equal texts, and Calculate counts how often each text occurs, writes
 * that into each item's Counting and stores the index of the winner in Most.
 */
using System;
using System.Windows;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    using System.Collections;

    public class LPObject 
    {
        public string Text = "";
        public CountryCode Country = CountryCode.Undefined;
        public int Confidence = 0;
        public long TimeAsLong = 0;
        /// <summary>
        /// Set by LPObjectCollection.Calculate to the number of entries with the same text, the
        /// entry itself included.
        /// </summary>
        public int Counting = 0;
        public List<Point> BoundingBox = new List<Point>();
        public object ImageData = null;
        public LPObject(string text, int confidence, long time, CountryCode countryCode)
        {
            Text = text;
            Confidence = confidence;
            TimeAsLong = time;
            Country = countryCode;
        }
        public LPObject()
        {
        }
    }
    public class LPObjectCollection : CollectionBase
    {
        public int TotalConfidence = 0;
        public long CreationTime = 0;
        public int Most = 0;
        public string Text = "";
        Logger Log = LoggerFactory.GetLogger(typeof (LPObjectCollection));

        public void Add(LPObject lpo)
        {
            // this collecction does not check doubles
            this.List.Add(lpo);
        }

        public LPObject this[int index]
        {
            get
            {
                // An out-of-range index throws from the underlying list; the setter ignores its
                // value.
                return ((LPObject)(List[index]));
            }
            set
            {
            }
        }

        /// <summary>
        /// Compares every entry with every other, so the cost grows with the square of Count. A
        /// strictly higher count moves the winner to i. On a tie with the same text, the winner
        /// moves only when its own country is not valid, so a later equal reading can supply a
        /// country. E.g. texts AB1, CD2, AB1: entries 0 and 2 count 2, entry 1 counts 1; Most stays
        /// 0 if entry 0 has a valid country, otherwise it becomes 2.
        /// </summary>
        public bool Calculate()
        {
            int max = 0;
            for (int i = 0; i < Count; i++)
            {
                this[i].Counting = 0;
                for (int j = 0; j < Count; j++)
                {
                    if (this[i].Text.Equals(this[j].Text))
                    {
                        this[i].Counting++;
                    }
                }
                if (this[i].Counting > this[max].Counting)
                {
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("", string.Format("CALCULATE Update max : {{0}}[{{2}}] > {{1}}[{{3}}]{0}{1}{2}{3}", this[i].Text, this[max].Text, this[i].Counting, this[max].Counting));
                    }
                    max = i;
                }
                else if (this[i].Counting == this[max].Counting && this[i].Text.Equals(this[max].Text))
                {
                    // When the winner's country is valid, a differing country on the tied entry is
                    // only logged, never chosen.
                    if (CountryCodeUtils.IsValid(this[max].Country))
                    {
                        if (this[max].Country != this[i].Country)
                        {
                            if (Log.IsDebugEnabled() && CountryCodeUtils.IsValid(this[i].Country))
                            {
                                Log.Debug("", string.Format("WARNING: Plate [{{0}}] CountryCode [{{1}} | {{2}}]{0}{1}", this[max].Text, CountryCodeUtils.GetAbbreviation(this[max].Country)), CountryCodeUtils.GetAbbreviation(this[i].Country));
                            }
                        }
                    }
                    else
                    {
                        if (Log.IsDebugEnabled())
                        {
                            Log.Debug("Calculate", "Update max : {0}[{2}] == {1}[{3}], but [{4} - {5}] [{6} - {7}]", string.Concat(new object[] { this[i].Text, this[max].Text, this[i].Counting, this[max].Counting, this[i].Country, CountryCodeUtils.GetAbbreviation(this[i].Country), this[max].Country, CountryCodeUtils.GetAbbreviation(this[max].Country) }));
                        }
                        max = i;
                    }
                }
            } // foreach entry of list
            if (Log.IsDebugEnabled())
            {
                Log.Debug("", $"CALCULATE Max :{max}{Count}{this[max].Text}{CountryCodeUtils.GetAbbreviation(this[max].Country)}{this[max].Counting}");
            }

            Most = max;
            // Most has just been set to max, so this returns false in every case.
            return Most != max; // just for breakpoint
        } // to method Calculate
    } // to class LPObjectCollection
}
