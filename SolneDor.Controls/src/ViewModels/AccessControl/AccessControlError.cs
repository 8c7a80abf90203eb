namespace SolneDor.Controls.ViewModels.AccessControl
{
	//transfer object to wrap up message
	public class AccessControlError
	{
		public bool IsError { get; }

		public string ErrorMsg { get; }

		//Creates an occurence of this class without error
		public static AccessControlError CreateErrorOkay()
		{
			return new AccessControlError();
		}

		public AccessControlError()
		{
			IsError = false;
			ErrorMsg = "";
		}

		public AccessControlError(bool isError, string errorMsg)
		{
			this.IsError = isError;
			this.ErrorMsg = errorMsg;
		}

		/// <summary>
		/// A message alone always means an error.
		/// </summary>
		public AccessControlError(string errorMsg)
		{
			this.IsError = true;
			this.ErrorMsg = errorMsg;
		}
	}
}
