/*
 * Wraps one string in a public, mutable field.
 */
namespace LANRINIX.Technology.IPC.NamedPipe
{
	public class StringMessage
	{
		/// <summary>
		/// A field, not a property; null until assigned.
		/// </summary>
		public string message;
	}
}
