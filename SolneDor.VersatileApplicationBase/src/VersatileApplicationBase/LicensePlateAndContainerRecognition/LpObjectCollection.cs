/*
 * Collects several readings and, through Calculate, picks a representative: the reading whose text
 * occurs most often. Among readings with equal text, it prefers one whose stored country is valid.
 * The chosen index goes into Most, and Calculate overwrites each reading's Counting field as a
 * side effect.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System;
    using System.Collections;
    using System.Windows;

    using SolneDor.Base;


        public class LPObjectCollection : CollectionBase
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LPObjectCollection));

        public int TotalConfidence;
        public string Text = "";
        public long CreationTime;
        public int Most;

        public void Add(LPObject lpo)
        {
            this.List.Add(lpo);
        }

        public LPObject this[int index]
        {
            get
            {
                return (LPObject)this.List[index];
            }
            set
            {
            }
        }

        /// <summary>
        /// Runs in O(n²): for each entry it counts all entries with equal text, itself included,
        /// then compares that count with the current best. Because max never exceeds i, the best
        /// entry's Counting has always been refreshed in this call. With texts A, B, A, C the
        /// counts are 2, 1, 2, 1, and index 0 stays best unless its country is invalid, in which
        /// case index 2 takes over. When different texts tie, the earlier one is kept.
        /// </summary>
        public bool Calculate()
        {
            int max = 0;
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Counting = 0;
                for (int j = 0; j < this.Count; j++)
                {
                    if (this[i].Text.Equals(this[j].Text))
                    {
                        this[i].Counting = this[i].Counting + 1;
                    }
                }

                if (this[i].Counting > this[max].Counting)
                {
                    if (_log.IsDebugEnabled())
                    {
                        this._log.Debug("", string.Format("CALCULATE Update max : {{0}}[{{2}}] > {{1}}[{{3}}]{0}{1}{2}{3}", this[i].Text, this[max].Text, this[i].Counting, this[max].Counting));
                    }

                    max = i;
                }
                else if (this[i].Counting == this[max].Counting)
                {
                    if ((this[i].Text.Equals(this[max].Text)))
                    {
                        if ((SolneDor.Base.CountryCodeUtils.IsValid(this[max].Country)))
                        {
                            if (this[max].Country != this[i].Country)
                            {
                                if (_log.IsDebugEnabled() && (SolneDor.Base.CountryCodeUtils.IsValid(this[i].Country)))
                                {
                                    this._log.Debug("", "WARNING: Plate [{0}] CountryCode [{1} | {2}]" + this[max].Text + SolneDor.Base.CountryCodeUtils.GetAbbreviation(this[max].Country), SolneDor.Base.CountryCodeUtils.GetAbbreviation(this[i].Country));
                                }
                            }
                        }
                        else
                        {
                            if (_log.IsDebugEnabled())
                            {
                                    this._log.Debug("Calculate", "Update max : {0}[{2}] == {1}[{3}], but [{4} - {5}] [{6} - {7}]", this[i].Text + this[max].Text + this[i].Counting.ToString() + this[max].Counting.ToString() + this[i].Country.ToString() + SolneDor.Base.CountryCodeUtils.GetAbbreviation(this[i].Country) + this[max].Country.ToString() + SolneDor.Base.CountryCodeUtils.GetAbbreviation(this[max].Country));
                            }
                            max = i;
                        }
                    }
                }
            }

            if (_log.IsDebugEnabled())
            {
                this._log.Debug("", string.Format("CALCULATE Max :{0}{1}{2}{3}{4}", max, this.Count, this[max].Text, SolneDor.Base.CountryCodeUtils.GetAbbreviation(this[max].Country), this[max].Counting));
            }

            // Most is 0 for an empty collection, so callers need to check Count before using it.
            this.Most = max;
            // The return value is false on every path; the result is read from Most.
            return false;
        }
    }
}
