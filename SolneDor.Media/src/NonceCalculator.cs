/*
 * Fills 20 bytes from CryptUtils.Rnd and Base64-encodes them into a 28-character string, which is
 * kept in LastCalculated until the next call.
 */
using System;
using System.Security.Cryptography;
using SolneDor.Base;

namespace SolneDor.Media
{
	internal class NonceCalculator

	{
		internal string LastCalculated { get; private set; }

		internal string CalculateAndStore()
		{
			byte[] numArray = new byte[20];
			CryptUtils.Rnd.NextBytes(numArray);
			LastCalculated = Convert.ToBase64String(numArray);
			return LastCalculated;
		}
	}
}
