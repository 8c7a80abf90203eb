/*
 * Serializable id with a visibility flag. Public creation requires an id, and objects start hidden
 * because IsVisible defaults to false.
 */
using SolneDor.Base.Helpers;
using SolneDor.Base;

namespace SolneDor.Base
{
	[System.Serializable]
	public class ShowableObject : IIdentifiable, IVisible
	{
		private ShowableObject() { }

		public ShowableObject(int id)
		{
			Id = id;
		}

		#region IIdentifiable

		public int Id
		{
			get;
			set;
		}

		#endregion

		#region IVisible

		public bool IsVisible
		{
			get; set;
		}

		#endregion
	}
}
