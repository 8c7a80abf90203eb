/*
 * Builds SQL statement text for the COUNTING_EVENT_DATA and COUNTING_TEMPLATES tables.
 * BuildSqlCommand takes parallel lists that describe one term per index, turns each term into an
 * aggregating subquery aliased TABLEn, and combines those subqueries in one of two ways. Terms
 * joined by arithmetic signs are merged with FULL OUTER JOIN on START_TIME under an outer SELECT
 * that evaluates the expression as SUMME. Segments split by "&" become separate SELECTs glued with
 * UNION ALL, and comparison signs become WHERE filters. GetSumQuery and DeleteTemplate each return
 * one statement; values are concatenated into the text, and DeleteTemplate doubles single quotes
 * in the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class CountingSqlParser
    {
        /// <summary>
        /// Entry n of channel, rule, start, end and intervall describe term n, and the sign read
        /// after term n sits between it and term n+1. Parentheses and AVG markers also travel in
        /// arithmeticSigns and are removed as they are consumed. The outer loop handles one segment
        /// per pass, with j as the segment's first term; the FROM loop moves j forward when it
        /// meets a separator.
        /// </summary>
        public static string BuildSqlCommand(IEnumerable<long> channel, IEnumerable<long> rule, IEnumerable<DateTime> start,
            IEnumerable<DateTime> end, List<int> intervall, IEnumerable<string> arithmeticSigns)
        {
            // The inputs are copied into lists for indexed access; only the sign copy is edited
            // below, so the caller's sequence stays unchanged.
            var channelList = new List<long>(channel);
            var ruleList = new List<long>(rule);
            var startList = new List<DateTime>(start);
            var endList = new List<DateTime>(end);
            var arithmeticSignsList = new List<string>(arithmeticSigns);

            var queryString = string.Empty;

            // Set by the FROM loop once the last term has been emitted, which ends the outer loop
            // on its next pass.
            var loopBreak = false;
            var sameChannel = true;
            var sameRule = true;

            // Indices of terms whose subquery uses AVG(DELTA) instead of SUM(DELTA).
            var avgInt = new List<int>();

            for (var j = 0; j < channelList.Count; j++)
            {
                var tmpQueryString = string.Empty;

                if (loopBreak)
                {
                    break;
                }

                // Picks the term with the longest end-minus-start span up to the next separator.
                // Example: spans of 1 h, 3 h and 2 h with "+" signs give index 1. Its table is
                // preferred for START, END, RULE_ID and CHANNEL_ID, and its times become the fixed
                // range when intervall is 4.
                var maxTimeSpaceDuration = j;
                for (var i = j; i < startList.Count - 1; i++)
                {
                    if (i < arithmeticSignsList.Count && (arithmeticSignsList[i] == "&" || arithmeticSignsList[i].Contains("<") ||
                        arithmeticSignsList[i].Contains(">") || arithmeticSignsList[i].Contains("Between")))
                        break;

                    if (endList[maxTimeSpaceDuration] - startList[maxTimeSpaceDuration] < endList[i + 1] - startList[i + 1])
                        maxTimeSpaceDuration = i + 1;
                }
                // An AVG entry is a marker rather than an operator: it is removed from the sign
                // list and its index is recorded so the matching subquery aggregates with AVG.
                for (var i = 0; i < arithmeticSignsList.Count; i++)
                {
                    if (arithmeticSignsList[i].Contains("AVG"))
                    {
                        avgInt.Add(i);
                        arithmeticSignsList.RemoveAt(i);
                    }
                }

                // These flags decide whether RULE_ID and CHANNEL_ID come from the tables or become
                // -1. The scan only walks signs equal to "&", so with no "&" in the list it stops
                // at once and both flags stay true.
                sameChannel = true;
                sameRule = true;
                for (var i = j; i < channelList.Count - 1; i++)
                {
                    if (arithmeticSignsList[i] != "&")
                    {
                        break;
                    }
                    if (channelList[i] != channelList[i + 1])
                        sameChannel = false;
                    if (ruleList[i] != ruleList[i + 1])
                        sameRule = false;
                }

                // Without any "&", the terms form one arithmetic expression, so an outer SELECT
                // wraps the joined subqueries; its FROM ( is closed at the single-term check or
                // after the last ON clause.
                if (!arithmeticSignsList.Contains("&"))
                {
                    queryString += "SELECT ";
                    for (var i = j; i < channelList.Count; i++)
                    {
                        // An opening parenthesis is emitted before its SUMn and removed, so the
                        // operator that follows now sits at the same index.
                        if (i < arithmeticSignsList.Count && arithmeticSignsList[i].Contains("("))
                        {
                            queryString += arithmeticSignsList[i];
                            arithmeticSignsList.RemoveAt(i);
                        }
                        // Example with two terms and signs ["+"]: this loop yields "SELECT SUM0 +
                        // SUM1  AS SUMME".
                        queryString += "SUM" + i + " ";

                        // A separator or comparison sign ends the expression at this term.
                        if (i < arithmeticSignsList.Count && (arithmeticSignsList[i] == "&" || arithmeticSignsList[i].Contains("<") ||
                        arithmeticSignsList[i].Contains(">") || arithmeticSignsList[i].Contains("Between"))) break;

                        // A closing parenthesis follows its SUMn and is removed before the
                        // operator at the same index is appended.
                        if (i < arithmeticSignsList.Count && arithmeticSignsList[i].Contains(")"))
                        {
                            queryString += arithmeticSignsList[i] + " ";
                            arithmeticSignsList.RemoveAt(i);
                        }
                        if (i < arithmeticSignsList.Count)
                            queryString += arithmeticSignsList[i] + " ";

                    }
                    queryString += " AS SUMME, START, END, RULE_ID, CHANNEL_ID ";
                    queryString += "FROM (";
                }

                queryString += "SELECT ";
                if (!arithmeticSignsList.Contains("&"))
                {
                    for (var i = j; i < channelList.Count; i++)
                    {
                        // A full outer join leaves a missing side as NULL, so each sum falls back
                        // to 0 and the expression still evaluates.
                        tmpQueryString += "CASE WHEN TABLE" + i + ".Sum IS NULL THEN 0 ELSE TABLE" + i + ".Sum END " + "SUM" + i + ", ";
                    }
                }
                else
                {
                    // In "&" mode every segment is its own SELECT over one table, so only that
                    // table's sum is taken.
                    tmpQueryString += "TABLE" + j + ".Sum AS SUM" + j + ", ";
                }
                queryString += tmpQueryString;

                if (!arithmeticSignsList.Contains("&"))
                {
                    // START prefers the longest-span table and otherwise takes the first table
                    // with a value; END, RULE_ID and CHANNEL_ID below use the same pattern.
                    queryString += "CASE WHEN " + "TABLE" + maxTimeSpaceDuration + ".START_TIME IS NOT NULL THEN " + "TABLE" +
                    maxTimeSpaceDuration + ".START_TIME ";
                    for (var i = j; i < channelList.Count; i++)
                    {
                        queryString += "WHEN " + "TABLE" + i + ".START_TIME IS NOT NULL THEN " + "TABLE" + i + ".START_TIME ";
                    }
                    queryString += "ELSE " + "TABLE" + maxTimeSpaceDuration + ".START_TIME END START, ";

                    queryString += "CASE WHEN " + "TABLE" + maxTimeSpaceDuration + ".END_TIME IS NOT NULL THEN " + "TABLE" +
                    maxTimeSpaceDuration + ".END_TIME ";
                    for (var i = j; i < channelList.Count; i++)
                    {
                        queryString += "WHEN " + "TABLE" + i + ".END_TIME IS NOT NULL THEN " + "TABLE" + i + ".END_TIME ";
                    }
                    queryString += "ELSE " + "TABLE" + maxTimeSpaceDuration + ".END_TIME END END, ";
                }
                else
                {
                    queryString += "TABLE" + j + ".START_TIME AS  START, ";
                    queryString += "TABLE" + j + ".END_TIME AS END, ";
                }


                // When an "&" chain mixes rules or channels, -1 is emitted in place of a single
                // id.
                if (sameRule)
                {
                    if (!arithmeticSignsList.Contains("&"))
                    {
                        queryString += "CASE WHEN " + "TABLE" + maxTimeSpaceDuration + ".RULE_ID IS NOT NULL THEN " + "TABLE" + maxTimeSpaceDuration + ".RULE_ID ";
                        for (var i = j; i < channelList.Count; i++)
                        {
                            queryString += "WHEN " + "TABLE" + i + ".RULE_ID IS NOT NULL THEN " + "TABLE" + i + ".RULE_ID ";
                        }
                        queryString += "ELSE " + "TABLE" + maxTimeSpaceDuration + ".RULE_ID END RULE_ID, ";
                    }
                    else
                        queryString += "TABLE" + j + ".RULE_ID AS RULE_ID, ";
                }
                else
                    queryString += "-1 AS RULE_ID, ";

                if (sameChannel)
                {
                    if (!arithmeticSignsList.Contains("&"))
                    {
                        queryString += "CASE WHEN " + "TABLE" + maxTimeSpaceDuration + ".CHANNEL_ID IS NOT NULL THEN " + "TABLE" + maxTimeSpaceDuration + ".CHANNEL_ID ";
                        for (var i = j; i < channelList.Count; i++)
                        {
                            queryString += "WHEN " + "TABLE" + i + ".CHANNEL_ID IS NOT NULL THEN " + "TABLE" + i + ".CHANNEL_ID ";
                        }
                        queryString += "ELSE " + "TABLE" + maxTimeSpaceDuration + ".CHANNEL_ID END CHANNEL_ID ";
                    }
                    else
                        queryString += "TABLE" + j + ".CHANNEL_ID AS CHANNEL_ID ";
                }
                else
                    queryString += "-1 AS CHANNEL_ID ";
                queryString += "FROM ";

                for (var count = j; count < channelList.Count; count++)
                {
                    // Intervall 4 aggregates the whole range into one row and stamps it with the
                    // longest span's start and end, so rows from all tables share START_TIME for
                    // the join; other intervals keep min and max of each group.
                    if (intervall[count] == 4)
                    {
                        if (avgInt.Contains(count))
                            queryString += "(SELECT " + TimeConversion.DateTimeToLong(startList[maxTimeSpaceDuration]) + " AS START_TIME," + TimeConversion.DateTimeToLong(endList[maxTimeSpaceDuration]) + " AS END_TIME,AVG(DELTA) AS Sum ";
                        else
                            queryString += "(SELECT " + TimeConversion.DateTimeToLong(startList[maxTimeSpaceDuration]) + " AS START_TIME," + TimeConversion.DateTimeToLong(endList[maxTimeSpaceDuration]) + " AS END_TIME,SUM(DELTA) AS Sum ";
                    }
                    else
                    {

                        if (avgInt.Contains(count))
                            queryString += "(SELECT min(START_TIME) as START_TIME,max(END_TIME) as END_TIME, AVG(DELTA) AS Sum ";
                        else
                            queryString += "(SELECT min(START_TIME) as START_TIME,max(END_TIME) as END_TIME, SUM(DELTA) AS Sum ";
                    }

                    queryString += ",RULE_ID,CHANNEL_ID ";
                    queryString += "FROM COUNTING_EVENT_DATA ";
                    // Each subquery is limited to its own term's time range, channel and rule.
                    queryString += "WHERE (START_TIME BETWEEN " + TimeConversion.DateTimeToLong(startList[count]) + " AND " +
                    TimeConversion.DateTimeToLong(endList[count]) + ") ";
                    queryString += "AND (CHANNEL_ID = " + channelList[count] + ") ";
                    queryString += "AND (RULE_ID = " + ruleList[count] + ") ";

                    // The divisors 86400000, 3600000 and 60000 are the milliseconds in a day, hour
                    // and minute; only values 1 to 4 append a GROUP BY clause.
                    switch (intervall[count])
                    {
                        case 1:
							// Adding the local UTC offset moves day boundaries to local midnight,
							// e.g. an offset of +1 h adds 3600000 before dividing.
							queryString += "GROUP BY ((START_TIME + (" + (long)TimeZone.CurrentTimeZone.GetUtcOffset(startList[count]).TotalMilliseconds + ")) DIV 86400000),RULE_ID,CHANNEL_ID) ";
                            break;
                        case 2:
							queryString += "GROUP BY (START_TIME DIV 3600000),RULE_ID,CHANNEL_ID) ";
                            break;
                        case 3:
							queryString += "GROUP BY (START_TIME DIV 60000),RULE_ID,CHANNEL_ID) ";
                            break;
                        case 4:
							queryString += "GROUP BY RULE_ID,CHANNEL_ID) ";
                            break;
                    }

                    queryString += "AS TABLE" + count;
                    // With a single term no ON clause follows, so the wrapper's FROM ( is closed
                    // here.
                    if (channelList.Count == 1)
                    {
						queryString += ")";
					}

                    // Each later table joins the previous one on START_TIME; the last term's ON
                    // clause also closes the wrapper's FROM (.
                    if (count > j)
                    {
                        if (count == channelList.Count - 1)
                        {
                            queryString = queryString + " ON TABLE"
                            + (count - 1) + ".START_TIME = TABLE" + count + ".START_TIME )";
                        }
                        else
                        {
                            queryString = queryString + " ON TABLE"
                            + (count - 1) + ".START_TIME = TABLE" + count + ".START_TIME ";
                        }
                    }

                    if (count < arithmeticSignsList.Count)
                    {
                        // A comparison sign filters the segment on its sum columns, and a
                        // following "&" starts another segment with UNION ALL.
                        if (arithmeticSignsList[count].Contains("<") || arithmeticSignsList[count].Contains(">") || arithmeticSignsList[count].Contains("Between"))
                        {
                            queryString += " WHERE ((" + tmpQueryString + ") " + arithmeticSignsList[count] + ") ";
                            if (count + 1 < arithmeticSignsList.Count && arithmeticSignsList[count + 1] == "&")
                                queryString += " UNION ALL ";
                        }
                    }

                    if (count < arithmeticSignsList.Count)
                    {
                        // At a separator the segment ends: j is set to this term and the outer
                        // loop's increment starts the next segment at the term after it.
                        // Comparison signs are removed so the later index checks don't see them
                        // again.
                        if (arithmeticSignsList[count] == "&" || arithmeticSignsList[count].Contains("<") ||
                            arithmeticSignsList[count].Contains(">") || arithmeticSignsList[count].Contains("Between"))
                        {
                            j = count;

                            if ((arithmeticSignsList.Count != 0) && (arithmeticSignsList[count] == "&"))
                                queryString += " UNION ALL ";
                            if (arithmeticSignsList[count].Contains("<") || arithmeticSignsList[count].Contains(">") || arithmeticSignsList[count].Contains("Between"))
                            {
                                arithmeticSignsList.RemoveAt(count);
                            }
                            break;
                        }

						// Between terms of one expression the next subquery is joined, except
						// after the last term.
						if (channelList.Count != count + 1)
                            queryString += " FULL OUTER JOIN ";
                    }

                    // True when the FROM loop has emitted the last term of an unsplit expression
                    // starting at j.
                    if (count + 1 == channelList.Count - j)
                        loopBreak = true;
                }
            }
            return queryString;
        }

        /// <summary>
        /// Returns one total of DELTA for one rule and channel, with START_TIME inside the
        /// inclusive range built by SQL BETWEEN.
        /// </summary>
        public static string GetSumQuery(long channel, long rule, DateTime start, DateTime end)
        {
            var querySumString = string.Empty;
            querySumString += "Select sum(DELTA) as DELTA ";
            querySumString += "From COUNTING_EVENT_DATA ";
            querySumString += "Where (RULE_ID = " + rule + " and CHANNEL_ID = " + channel + " and START_TIME between " +
            TimeConversion.DateTimeToLong(start) + " and " + TimeConversion.DateTimeToLong(end) + ")";
            return querySumString;
        }

        public static string DeleteTemplate(string name)
        {
            // Null becomes an empty name, and each single quote is doubled so the value stays
            // inside the literal, e.g. a'b becomes 'a''b'.
            return string.Empty + "DELETE FROM COUNTING_TEMPLATES " + "WHERE NAME = '" + (name ?? string.Empty).Replace("'", "''") + "'";
        }
	}
}
