using System;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    ///     Common comparison functions
    /// </summary>
    public class NatCompare
    {
        /// <summary>
        ///     Compares two strings and returns a value indicating whether one is
        ///     less than, equal to or or greater than the other.
        /// </summary>
        /// <param name="s1">Left string</param>
        /// <param name="s2">Right string</param>
        /// <returns>Signed
        ///     number indicating the relative values of the strings</returns>
        public static int Compare(string s1, string s2)
        {
            // Null and empty inputs are settled first, so the loop below can always index s1[0]
            // and s2[0]. A null sorts before any string, and an empty string before any non-empty
            // one.
            int compare;

            // null strings are less
            if (CompareNull(s1, s2, out compare))
                return compare;

            // walker indices
            int sx1 = 0;
            int sx2 = 0;

            // lengths of the whole of the string to help make decision 
            // when one string starts with a negative sign but the other doesn't
            int fullLength1 = s1.Length;
            int fullLength2 = s2.Length;

            // trivially empty strings
            if (Compare0(fullLength1, fullLength2, out compare))
                return compare;

            // we only want to know if these start with negative signs
            // if they start with '-', but have a length of 1, we don't 
            // consider it negative
            bool startsNegative1 = (fullLength1 > 1) && s1[0] == '-' && char.IsDigit(s1[1]);
            bool startsNegative2 = (fullLength2 > 1) && s2[0] == '-' && char.IsDigit(s2[1]);

            // best result found so far
            int result = 0;

            // Runs until either cursor passes its string's end. Each pass handles one run of
            // spaces and quotes, then one character or one whole digit run.
            do
            {
                // record length of current strings
                int len1 = 0;
                int len2 = 0;

                // Find a span of text containing all spaces or no spaces
                while (" '\"".IndexOf(s1[sx1 + len1]) > -1 && (sx1 + len1 < fullLength1 - 1)) len1++;
                while (" '\"".IndexOf(s2[sx2 + len2]) > -1 && (sx2 + len2 < fullLength2 - 1)) len2++;

                // This gets postponed until here to prevent index out of 
                // range exceptions
                if (result == 0)
                {
                    // the difference in length of non-space text
                    result = len1 - len2;
                }
                // Use ordinal comparison to ensure that "Seinfeld S2E1" gets 
                // sorted after "Seinfeld S02E02"... I think...
                // I take result==0 as meaning that I haven't run an ordinal comparison
                // on these previous values
                // it runs the whole of the text, even characters either side of the number
                if (result == 0 && len1 == len2)
                {
                    for (int i = 0; i < len1; i++)
                    {
                        // take the difference as the result. if s1 is "less than" s2
                        // then the result will be negative (and positive otherwise)
                        int cResult = s1[sx1 + i].CompareTo(s2[sx2 + i]);
                        if (cResult != 0)
                        {
                            result = cResult;
                            break;
                        }
                    }
                }

                // advance the cursors
                sx1 += len1;
                sx2 += len2;


                // go single wise 
                char c1 = s1[sx1];
                char c2 = s2[sx2];

                // check if we have hit a number...
                bool atDigit1 = char.IsDigit(c1) || ((sx1 == 0) && startsNegative1);
                bool atDigit2 = char.IsDigit(c2) || ((sx2 == 0) && startsNegative2);

                // if either is not a digit, we use the ordinal difference
                if (!atDigit1 || !atDigit2)
                {
                    // not sure why adding 0 would make it work?
                    if ((sx1 == 0) && startsNegative1)
                        c1 = '0';
                    if ((sx2 == 0) && startsNegative2)
                        c2 = '0';

                    // compare ordinally ignoring case
                    var ordinalResult = string.Compare(c1.ToString(), c2.ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (ordinalResult != 0)
                        return ordinalResult;

                    // set this, but it may get overwritten
                    if (result == 0)
                    {
                        if (c1 < c2)
                            result = -1;
                        if (c1 > c2)
                            result = 1;
                    }
                }
                // otherwise both are numbers
                else
                {
                    int sxStart1 = sx1;
                    int sxStart2 = sx2;

                    // get the chunk of numbers
                    for (sx1 = sx1 + 1; sx1 < fullLength1 && (char.IsDigit(s1[sx1])); sx1++) ;
                    for (sx2 = sx2 + 1; sx2 < fullLength2 && (char.IsDigit(s2[sx2])); sx2++) ;

                    sx1--;
                    sx2--;

                    // work backwards comparing the chunks
                    int sx1Temp = sx1;
                    int sx2Temp = sx2;

                    int zeros1 = 0;
                    int zeros2 = 0;
                    // When a negative number sits at the start of the string, the digit order is
                    // inverted, so "-10" sorts before "-2".
                    int sign = sxStart1 == 0 && (startsNegative1 || startsNegative2) ? -1 : 1;
                    int resultTemp = 0;

                    // The digits are walked from the right, and the shorter run is padded with
                    // '0'. The leftmost differing digit wins, so "2" versus "10" becomes "02"
                    // versus "10", which is less.
                    do
                    {
                        c1 = sx1Temp >= 0 ? s1[sx1Temp] : '0';
                        c2 = sx2Temp >= 0 ? s2[sx2Temp] : '0';

                        if (sx1Temp < (sxStart1) || (c1 == '-'))
                            c1 = '0';
                        if (sx2Temp < (sxStart2) || (c2 == '-'))
                            c2 = '0';

                        // yes these are letters
                        int cResult = c1.CompareTo(c2);
                        // handle the fact that we might be going backwards
                        if (cResult != 0)
                            resultTemp = cResult * sign;

                        // count 0s for future comparison
                        if (c1 == '0')
                            zeros1++;
                        else zeros1 = 0;

                        if (c2 == '0')
                            zeros2++;
                        else zeros2 = 0;
                        // 7Zip seems to compare the last number first

                        sx1Temp--;
                        sx2Temp--;
                    } while (sx1Temp >= sxStart1 || sx2Temp >= sxStart2);

                    // if we found any difference in chunk
                    // we found a difference using reverse, negative sign checking
                    if ((sign == -1) && startsNegative1 ^ startsNegative2)
                    {
                        if (startsNegative1)
                            return -1;
                        return 1;
                    }


                    // if we found any difference in chunk
                    if (resultTemp != 0)
                        return resultTemp;

                    // set this, but it may get overwritten
                    if (result == 0)
                    {
                        if (zeros1 > zeros2)
                            result = -1;
                        if (zeros1 < zeros2)
                            result = 1;
                    }
                }

                // go to the next char in each string - if we've hit the end of a string, break
                sx1++;
                sx2++;
            } while (sx1 < fullLength1 && (sx2 < fullLength2));

            // preferably return one string being longer than the other or a difference from the chunks
            if (sx1 < fullLength1) return 1;
            if (sx2 < fullLength2) return -1;
            return result;
        }

        #region trivial scenarios

        /// <summary>
        ///     Quick evaluation of strings that terminate for one being {x or x[0]} and other 
        ///     being false or null
        /// </summary>
        /// <param name="left">Left string</param>
        /// <param name="right">Right string</param>
        /// <param name="compare">Previously indeterminate but now determined state of the algorithm</param>
        /// <returns>Whether we've determined the algorithm state</returns>
        private static bool CompareNull(string left, string right, out int compare)
        {
            if (left == null && right == null)
            {
                compare = 0;
                return true;
            }

            if (left == null)
            {
                compare = -1;
                return true;
            }

            if (right == null)
            {
                compare = 1;
                return true;
            }

            compare = 0;
            return false;
        }

        /// <summary>
        ///     Quick evaluation of strings that terminate for one being {x or x[0]} and other 
        ///     being false or null
        /// </summary>
        /// <param name="left">Left string</param>
        /// <param name="right">Right string</param>
        /// <param name="compare">Previously indeterminate but now determined state of the algorithm</param>
        /// <returns>Whether we've determined the algorithm state</returns>
        private static bool Compare0(int left, int right, out int compare)
        {
            if (left == 0 && right == 0)
            {
                compare = 0;
                return true;
            }

            if (left == 0)
            {
                compare = -1;
                return true;
            }

            if (right == 0)
            {
                compare = 1;
                return true;
            }

            compare = 0;
            return false;
        }

        #endregion
    }
}
