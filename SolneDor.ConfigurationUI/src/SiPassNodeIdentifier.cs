/*
 * Identifies a SiPass object by its object type and ID with value equality, so two identifiers
 * built from the same pair compare equal.
 */
namespace SolneDor.ConfigurationUI
{
	using COMClientAPILib;

	internal class SiPassNodeIdentifier
	{
		public EObjType ObjType { get; private set; }
		public int ObjectID { get; private set; }

		public SiPassNodeIdentifier(EObjType objType, int objectID)
		{
			this.ObjType = objType;
			this.ObjectID = objectID;
		}

		public override bool Equals(object obj)
		{
			SiPassNodeIdentifier nodeIdentifier = obj as SiPassNodeIdentifier;

			if (nodeIdentifier == null)
				return false;

			return this.ObjType == nodeIdentifier.ObjType && this.ObjectID == nodeIdentifier.ObjectID;
		}

		public override int GetHashCode()
		{
			// Equal pairs format to the same text, e.g. type and 7 give "<type> 7", so equal
			// identifiers share a hash code.
			return string.Format("{0} {1}", this.ObjType, this.ObjectID).GetHashCode();
		}
	}
}
