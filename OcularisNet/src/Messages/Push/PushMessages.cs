using System;

namespace OcularisNet.Messages.Push
{
	[Serializable]
	public class PushMessage
	{
	}

	[Serializable]
	public class Client : PushMessage
	{
		public Guid ClientGuid = Guid.Empty;
		public string Name;

		/// <summary>
		/// A null Name gives the placeholder text, whatever the guid is.
		/// </summary>
		public override string ToString()
		{
			if (Name != null )
			{
				return Name + " w. guid " + ClientGuid.ToString();
			}
			return "uninitialized Client";
		}
	}

	// Server -> Client. Show this URL
	[Serializable]
	public class PushCamera : PushMessage
	{
		public string CameraUrl;
		public Guid DestinationClientGuid = Guid.Empty;
	}

	[Serializable]
	// Client -> Server. Saying either success or fail of executing the displaying of the URL
	public class PushResult : PushMessage
	{
		/// <summary>
		/// The numeric values are what gets serialized, so keep them stable.
		/// </summary>
		public enum Results
		{
			Success = 0,
			Failure = 1,
		}
		/// <summary>
		/// Defaults to Failure, so an unset result reads as failure.
		/// </summary>
		public Results Result = Results.Failure;
	}

	[Serializable]
	public class PushWelcome : PushMessage
	{ }
}
