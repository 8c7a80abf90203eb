/*
 * Computes age statistics over a list of person records. Init fills the overall and per-gender
 * average, minimum and maximum age, the gender counts, and a list of fixed-width age buckets
 * stored as (lowest, highest, count) tuples. All values stay at zero and InitDone stays false
 * until Init receives a non-null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Controls
{
	public class PeopleStatsDataAnalyzer
	{
		public double AverageAge { get; protected set; } = 0;
		public double AverageAgeMale { get; protected set; } = 0;
		public double AverageAgeFemale { get; protected set; } = 0;

		public int MinAge { get; protected set; } = 0;
		public int MinAgeMale { get; protected set; } = 0;
		public int MinAgeFemale { get; protected set; } = 0;

		public int MaxAge { get; protected set; } = 0;
		public int MaxAgeMale { get; protected set; } = 0;
		public int MaxAgeFemale { get; protected set; } = 0;

		public int MaleCount { get; protected set; } = 0;
		public int FemaleCount { get; protected set; } = 0;
		/// <summary>
		/// Records whose Type is neither Male nor Female are left out of this total, but they are
		/// still included in the overall ages and the buckets.
		/// </summary>
		public int AllCount { get { return MaleCount + FemaleCount; } }
		public bool InitDone { get; protected set; } = false;

		public List<Tuple<int, int, int>> AgeGroups = new List<Tuple<int, int, int>>();
		public int SingleGroupRange = 5;

		public void Init(List<PeopleStatsDataSet> data)
		{
			if (data != null)
			{
				// Max, Min and Average throw on an empty list. Minimum and maximum ages are
				// truncated to whole years.
				MaxAge = (int)data.Max(d => d.Age);
				MinAge = (int)data.Min(d => d.Age);
				AverageAge = data.Average(d => d.Age);

				// Example with range 5 and MaxAge 23: numberGroups is 4, so the ceilings are 4, 9,
				// 14, 19 and 24, and an age of 23 falls in bucket (20, 24).
				int numberGroups = MaxAge / SingleGroupRange;
				int[] ceilings = new int[numberGroups + 1];
				for (int i = 0; i < numberGroups + 1; i++)
				{
					ceilings[i] = (i+1) * SingleGroupRange - 1;
				}

				// Each record goes to the first ceiling at or above its truncated age. Empty
				// buckets are absent, and the buckets appear in the order their first record
				// appears in data.
				var grouped = data.GroupBy(item => ceilings.First(ceiling => ceiling >= (int)item.Age))
                                  .ToList();
				// Clearing first means a repeated Init replaces the buckets instead of adding to
				// them.
				AgeGroups.Clear();
				foreach (var item in grouped)
				{
					int min = item.Key - SingleGroupRange + 1;
					int max = item.Key;
					int count = item.Count();
					Tuple<int, int, int> t = new Tuple<int, int, int>(min, max, count);
					AgeGroups.Add(t);
				}

				var maleData = data.FindAll(item => item.Type == TrackingDataTargetClassificationSubtypeHuman.Male);
				MaleCount = maleData.Count;
				// If no male records exist, the male statistics are reset to zero so stale values
				// from an earlier Init do not remain.
				if (MaleCount > 0)
				{
					AverageAgeMale = maleData.Average(m => m.Age);
					MinAgeMale = (int)maleData.Min(m => m.Age);
					MaxAgeMale = (int)maleData.Max(m => m.Age);
				}
				else
				{
					AverageAgeMale = 0;
					MinAgeMale = 0;
					MaxAgeMale = 0;
				}

				var femaleData = data.FindAll(item => item.Type == TrackingDataTargetClassificationSubtypeHuman.Female);
				FemaleCount = femaleData.Count;
				if (FemaleCount > 0)
				{
					AverageAgeFemale = femaleData.Average(f => f.Age);
					MinAgeFemale = (int)femaleData.Min(f => f.Age);
					MaxAgeFemale = (int)femaleData.Max(f => f.Age);
				}
				else
				{
					AverageAgeFemale = 0;
					MinAgeFemale = 0;
					MaxAgeFemale = 0;
				}

				InitDone = true;
			}
		}
	}
}
