namespace SolneDor.EventInterface
{
	/// <summary>
	/// Describes a Parameter of a <see cref="SeiDevice"></see>.
	/// </summary>
	public class SeiParameter
	{
		/// <summary>
		/// Creates a new SeiParameter which describes a parameter of a <see cref="SeiDevice"></see>
		/// </summary>
		public SeiParameter(string name, string value = "", bool isPassword = false)
		{
			// Value defaults to an empty string, which SeiDevice.Init rejects for required
			// parameters, so a required parameter built without a value fails Init.
			Name = name;
			Value = value;
			IsPassword = isPassword;
		}

		/// <summary>
		/// Human readable description, e.g. username, IP address.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// The value of the parameter.
		/// </summary>
		public string Value { get; }

		/// <summary>
		/// Indicates whether the value of this parameter is a password.
		/// </summary>
		public bool IsPassword { get; }
	}
}
