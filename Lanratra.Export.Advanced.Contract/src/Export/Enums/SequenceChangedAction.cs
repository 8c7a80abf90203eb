/*
 * Names the five kinds of change a sequence change can report.
 */
namespace Lanratra.Export.Advanced.Contract.Export.Enums
{
	public enum SequenceChangedAction
	{
		Add,
		Remove,
		Reorder,
		PropertyChanged,
		New
	}
}
