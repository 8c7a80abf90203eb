/*
 * NUnit fixtures that check, through the IAlarmTriggerStrategy<int> interface, how two strategies
 * turn a sequence of active-alarm frames into alarms to trigger and alarms that have ended. Each
 * test passes one or two frames to SetCurrentAlarms and then reads GetAlarmsToTrigger and
 * GetEndedAlarmsToTrigger. Both strategies are expected to report an alarm as ended once it is
 * missing from the next frame. They differ only in whether alarms that are still active get
 * triggered again.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;

namespace SolneDor.VersatileApplicationBase
{
	[TestFixture]
	public class AlarmTriggerStrategyEveryFrameTests
	{
		/// <summary>
		/// Typed as the interface so each assertion goes through the shared contract; Init replaces
		/// it before every test.
		/// </summary>
		private IAlarmTriggerStrategy<int> StrategyUnderTest;

		[SetUp]
		public void Init()
		{
			// A new instance per test matters because the strategy remembers the previous frame,
			// and ended alarms are worked out against that frame.
			StrategyUnderTest = new AlarmTriggerStrategyEveryFrame<int>();
		}

		[Test]
		public void EmptyInputReturnsEmptyLists()
		{
			// With no previous frame and no current alarms, there is nothing to trigger and
			// nothing to end.
			StrategyUnderTest.SetCurrentAlarms(new int[0]);
			Assert.AreEqual(0, StrategyUnderTest.GetAlarmsToTrigger().Count());
			Assert.AreEqual(0, StrategyUnderTest.GetEndedAlarmsToTrigger().Count());
		}

		[Test]
		public void SingleCallWorksCorrectly()
		{
			StrategyUnderTest.SetCurrentAlarms(new[] { 1, 2, 3, 4 });

			IEnumerable<int> alarms = StrategyUnderTest.GetAlarmsToTrigger();
			Assert.AreEqual(4, alarms.Count());
			Assert.IsTrue(alarms.Contains(1));
			Assert.IsTrue(alarms.Contains(2));
			Assert.IsTrue(alarms.Contains(3));
			Assert.IsTrue(alarms.Contains(4));

			// On the first frame nothing can have ended, because there is no earlier frame to
			// compare against.
			Assert.AreEqual(0, StrategyUnderTest.GetEndedAlarmsToTrigger().Count());
		}

		[Test]
		public void MultipleCallsWorksCorrectly()
		{
			StrategyUnderTest.SetCurrentAlarms(new[] { 1, 2, 3, 4 });

			IEnumerable<int> alarms = StrategyUnderTest.GetAlarmsToTrigger();
			Assert.AreEqual(4, alarms.Count());
			Assert.IsTrue(alarms.Contains(1));
			Assert.IsTrue(alarms.Contains(2));
			Assert.IsTrue(alarms.Contains(3));
			Assert.IsTrue(alarms.Contains(4));
			Assert.AreEqual(0, StrategyUnderTest.GetEndedAlarmsToTrigger().Count());

			// every active alarm is triggered again in the next frame
			StrategyUnderTest.SetCurrentAlarms(new[] { 3, 4, 5, 6 });

			// Previous {1,2,3,4}, current {3,4,5,6}: this strategy returns all four current
			// alarms, including 3 and 4, which were already active.
			alarms = StrategyUnderTest.GetAlarmsToTrigger();
			Assert.AreEqual(4, alarms.Count());
			Assert.IsTrue(alarms.Contains(3));
			Assert.IsTrue(alarms.Contains(4));
			Assert.IsTrue(alarms.Contains(5));
			Assert.IsTrue(alarms.Contains(6));

			// Ended alarms are previous minus current: {1,2,3,4} minus {3,4,5,6} gives {1,2}.
			alarms = StrategyUnderTest.GetEndedAlarmsToTrigger();
			Assert.AreEqual(2, alarms.Count());
			Assert.IsTrue(alarms.Contains(1));
			Assert.IsTrue(alarms.Contains(2));
		}
	}

	[TestFixture]
	public class AlarmTriggerStrategyOnlyNewTests
	{
		private IAlarmTriggerStrategy<int> StrategyUnderTest;

		[SetUp]
		public void Init()
		{
			// Same interface and frame sequence as above, so only the expected results differ.
			StrategyUnderTest = new AlarmTriggerStrategyOnlyNew<int>();
		}

		[Test]
		public void EmptyInputReturnsEmptyLists()
		{
			StrategyUnderTest.SetCurrentAlarms(new int[0]);
			Assert.AreEqual(0, StrategyUnderTest.GetAlarmsToTrigger().Count());
			Assert.AreEqual(0, StrategyUnderTest.GetEndedAlarmsToTrigger().Count());
		}

		[Test]
		public void SingleCallWorksCorrectly()
		{
			StrategyUnderTest.SetCurrentAlarms(new[] { 1, 2, 3, 4 });

			IEnumerable<int> alarms = StrategyUnderTest.GetAlarmsToTrigger();
			Assert.AreEqual(4, alarms.Count());
			Assert.IsTrue(alarms.Contains(1));
			Assert.IsTrue(alarms.Contains(2));
			Assert.IsTrue(alarms.Contains(3));
			Assert.IsTrue(alarms.Contains(4));

			Assert.AreEqual(0, StrategyUnderTest.GetEndedAlarmsToTrigger().Count());
		}

		[Test]
		public void MultipleCallsWorksCorrectly()
		{
			StrategyUnderTest.SetCurrentAlarms(new[] { 1, 2, 3, 4 });

			IEnumerable<int> alarms = StrategyUnderTest.GetAlarmsToTrigger();
			Assert.AreEqual(4, alarms.Count());
			Assert.IsTrue(alarms.Contains(1));
			Assert.IsTrue(alarms.Contains(2));
			Assert.IsTrue(alarms.Contains(3));
			Assert.IsTrue(alarms.Contains(4));
			Assert.AreEqual(0, StrategyUnderTest.GetEndedAlarmsToTrigger().Count());

			// only the alarms that were not present in the previous frame are triggered
			StrategyUnderTest.SetCurrentAlarms(new[] { 3, 4, 5, 6 });

			// Current minus previous: {3,4,5,6} minus {1,2,3,4} gives {5,6}, so 3 and 4 are not
			// triggered again.
			alarms = StrategyUnderTest.GetAlarmsToTrigger();
			Assert.AreEqual(2, alarms.Count());
			Assert.IsTrue(alarms.Contains(5));
			Assert.IsTrue(alarms.Contains(6));

			// Ended alarms follow the same previous-minus-current rule as the every-frame
			// strategy.
			alarms = StrategyUnderTest.GetEndedAlarmsToTrigger();
			Assert.AreEqual(2, alarms.Count());
			Assert.IsTrue(alarms.Contains(1));
			Assert.IsTrue(alarms.Contains(2));
		}
	}
}
