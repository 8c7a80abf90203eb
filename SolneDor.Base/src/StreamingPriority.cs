/*
 * Value type wrapping an int priority, with Smoothness 0, LowLatency 1 and Undefined -1
 * predefined. Equality and hashing use only Value, so default(StreamingPriority) equals
 * Smoothness.
 */
using System;
using System.CodeDom;
using TextResources = SolneDor.TextResources;

namespace SolneDor.Base
{
	[Serializable]
	public struct StreamingPriority
	{
		public readonly int Value;

		public static readonly StreamingPriority Smoothness = new StreamingPriority(0);
		public static readonly StreamingPriority LowLatency = new StreamingPriority(1);
		public static readonly StreamingPriority Undefined = new StreamingPriority(-1);
		
		public StreamingPriority(int value)
		{
			Value = value;
		}

		public static bool operator ==(StreamingPriority x, StreamingPriority y)
		{
			if (x.Value == y.Value)
			{
				return true;
			}
			return false;
		}

		public static bool operator !=(StreamingPriority x, StreamingPriority y)
		{
			if (x.Value == y.Value)
			{
				return false;
			}
			return true;
		}

		public override bool Equals(object o)
		{
			try
			{
				// Null gives false, and any other boxed type fails the cast, which the catch turns
				// into false.
				return (o != null) && (this == (StreamingPriority)o);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Instance helpers that ignore this and compare or hash their arguments.
		/// </summary>
		public bool Equals(StreamingPriority streamingPriority1, StreamingPriority streamingPriority2)
		{
			 return streamingPriority1.Equals(streamingPriority2);
		
		}

		public override int GetHashCode()
		{
			return Value;
		}

		public int GetHashCode(StreamingPriority streamingPriority)
		{
			return streamingPriority.GetHashCode();
		}

		public override String ToString()
		{
			// Any value other than 0 and 1, including -1, shows the undefined text from the
			// localized resources.
			switch (Value)
			{
				case 0: return TextResources.Resource1.StreamingPriority_Smoothness;
				case 1: return TextResources.Resource1.StreamingPriority_Low_Latency;
				default: return TextResources.Resource1.Configuration_Undefined;
			}
		}
	}
}
