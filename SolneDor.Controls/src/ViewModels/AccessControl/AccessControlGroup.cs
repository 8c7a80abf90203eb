/*
 * Represents an access control group with a name and ID, and matches it against search text by
 * testing whether its lowercased name contains the text.
 */
using System;

namespace SolneDor.Controls.ViewModels.AccessControl
{
	public class AccessControlGroup
	{
		public string Name { get; set; }
		public string ID { get; set; }
		public bool IsDefault { get; }

		/// <summary>
		/// Only Name is lowercased, so text must already be lower case for a case-insensitive
		/// match.
		/// </summary>
		public virtual bool MatchesSearchString(string text)
		{
			if (Name.ToLower().Contains(text))
			{
				return true;
			}

			return false;
		}
	}
}
