using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// configuration entry for media transcode gateway
	/// </summary>
	[Serializable()]
	public class VsGateway
	{
		/// <summary>
		/// media transcode gateway enabled
		/// </summary>
		public bool Enabled;
		/// <summary>
		/// media transcode gateway port
		/// </summary>
		public int Port;

		#region constructors

		/// <summary>
		/// Constructor with default access method.
		/// </summary>
		public VsGateway()
		{
		}

		#endregion

		#region methods

		#region Copy

		/// <summary>
		/// Copy-method to create a copy of the <see cref="VsGateway"/>-instance.
		/// </summary>
		/// <returns>Copy of the <see cref="VsGateway"/>-instance.</returns>
		protected virtual VsGateway CreateCopy()
		{
			// Subclasses override this to return their own type, so Copy keeps the runtime type.
			return new VsGateway();
		}

		/// <summary>
		/// Assigns the properties to the copy-instance.
		/// </summary>
		/// <param name="VideoSourceGateway">The copy-instance.</param>
		protected virtual void DoCopy(ref VsGateway VideoSourceGateway)
		{
			VideoSourceGateway.Enabled = this.Enabled;
			VideoSourceGateway.Port = this.Port;
		}

		/// <summary>
		/// Returns copy of the <see cref="VsGateway"/>-instance.
		/// </summary>
		public virtual VsGateway Copy
		{
			get
			{
				// Each read builds a new instance; changes made to the result do not touch this
				// object.
				VsGateway tempVsGateway = this.CreateCopy();
				this.DoCopy(ref tempVsGateway);
				return tempVsGateway;
			}
		}

		#endregion

		#endregion methods
	}
}
