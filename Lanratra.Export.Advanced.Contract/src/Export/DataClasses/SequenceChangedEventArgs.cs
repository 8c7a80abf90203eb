/*
 * Bundles a sequence, the kind of change made to it and a property name into one mutable payload.
 */
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;

namespace Lanratra.Export.Advanced.Contract.Export.DataClasses
{
	public class SequenceChangedEventArgs
	{
		public SequenceChangedEventArgs(ISequence sequence, SequenceChangedAction action, string propertyName)
		{
			Sequence = sequence;
			Action = action;
			PropertyName = propertyName;
		}

		public ISequence Sequence { get; set; }
		public SequenceChangedAction Action { get; set; }
		/// <summary>
		/// Nothing ties this to Action, so the constructor stores any name, including null,
		/// whatever the action is.
		/// </summary>
		public string PropertyName { get; set; }
	}
}
