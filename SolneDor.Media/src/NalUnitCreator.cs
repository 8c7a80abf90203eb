using System.Collections;
using SolneDor.Base;

namespace SolneDor.Media
{
	public class NalUnitCreator
	{
		/// <summary>
		/// Builds the one-byte H.264 NAL header (F, NRI and Type). BitArray index 7 maps to the
		/// byte's most significant bit.
		/// </summary>
		internal static byte[] CreateNaLunitTypeOctetForSingleNalUnit(FrameType frameType)
		{
			byte[] nalUnitType = new byte[1];
			BitArray arr = new BitArray(8);
			// Create the NAL unit type octet
			// +---------------+
			// |0|1|2|3|4|5|6|7|
			// +-+-+-+-+-+-+-+-+
			// |F|NRI|  Type   |
			// +---------------+ 
			arr.Set(7, false);
			// NRI = 2 by default. I-frames and SEI get NRI = 3.
			arr.Set(6, true);
			arr.Set(5, false);
			if (frameType == FrameType.FIFRAME || frameType == FrameType.SEI)
			{
				arr.Set(6, true);
				arr.Set(5, true);
			}

			arr.CopyTo(nalUnitType, 0);

			// Overwrite the NAL unit type bits(type) for iframe / pframe
			// If we have an IFrame then type must be set to 5
			// If a prediction(P) frame, then type must be set to 1
			if (frameType == FrameType.FIFRAME)
			{
				// Type 5 marks an IDR slice: 0x60 | 5 = 0x65.
				nalUnitType[0] |= 5;
			}
			else if (frameType == FrameType.FPFRAME)
			{
				nalUnitType[0] |= 1;
			}
			else if (frameType == FrameType.SEI)
			{
				// SEI gives 0x60 | 6 = 0x66, which is SEI type 6.
				nalUnitType[0] |= 6;
			}

			return nalUnitType;
		}

		internal static byte[] CreateNALunitTypeOctetsForFU_A_NALUnit(FrameType frameType, bool startOfNal, bool endOfNal)
		{
			// Create the NAL unit type octets
			// +---------------+
			// |0|1|2|3|4|5|6|7|
			// +-+-+-+-+-+-+-+-+
			// |F|NRI|  Type   |
			// +---------------+ 

			var nalUnits = new byte[2];
			var arr = new BitArray(8);

			// Set F and NRI 
			arr.Set(7, false);
			arr.Set(6, true);
			arr.Set(5, false);
			if (frameType == FrameType.FIFRAME || frameType == FrameType.SEI)
			{
				arr.Set(6, true);
				arr.Set(5, true);
			}

			// Byte 0 is the FU indicator: F and NRI from the NAL, with type 28.
			arr.CopyTo(nalUnits, 0);

			// Overwrite Type with 28 (FU-A)
			nalUnits[0] |= 28;

			// Create FU Header and put in place of A Header byte
			//  +---------------+
			//	 0 1 2 3 4 5 6 7
			//	+-+-+-+-+-+-+-+-+
			//	|S|E|R|  Type   |
			//	+---------------+

			arr.Set(7, startOfNal);
			arr.Set(6, endOfNal);
			arr.Set(5, false);
			arr.CopyTo(nalUnits, 1);

			// Overwrite the NAL unit type bits(type) for iframe / pframe
			// If we have an IFrame then type must be set to 5
			// If a prediction(P) frame, then type must be set to 1

			if (frameType == FrameType.FIFRAME)
			{
				// The FU header carries the original NAL type. For example, a start fragment of an
				// I-frame gives 0x80 | 5 = 0x85.
				nalUnits[1] |= 5;
			}
			else if (frameType == FrameType.FPFRAME)
			{
				nalUnits[1] |= 1;
			}
			else if (frameType == FrameType.SEI)
			{
				nalUnits[1] |= 6;
			}

			return nalUnits;
		}

		internal static byte[] CreateNALunitTypeOctetsForFU_B_NALUnit(FrameType frameType)
		{
			// Create the NAL unit type octets
			// +---------------+---------------+
			// |0|1|2|3|4|5|6|7|0|1|2|3|4|5|6|7|
			// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
			// |F|NRI|  Type   |S|E|R|  Type   |
			// +---------------+---------------+

			var nalUnits = new byte[4];
			// Only I-frames raise NRI here, unlike the FU-A variant.
			var arr = new BitArray(8);
			// Create the NAL unit type octet
			arr.Set(7, false);
			arr.Set(6, true);
			arr.Set(5, false);
			if (frameType == FrameType.FIFRAME)
			{
				arr.Set(6, true);
				arr.Set(5, true);
			}

			arr.CopyTo(nalUnits, 0);

			// Create FU Header and put in place of A Header byte
			//  +---------------+
			//	 0 1 2 3 4 5 6 7
			//	+-+-+-+-+-+-+-+-+
			//	|S|E|R|  Type   |
			//	+---------------+

			arr.Set(7, true);
			arr.Set(6, false);
			arr.Set(5, false);
			arr.CopyTo(nalUnits, 1);

			// Overwrite the NAL unit type bits(type) for iframe / pframe
			// If we have an IFrame then type must be set to 5
			// If a prediction(P) frame, then type must be set to 1

			if (frameType == FrameType.FIFRAME)
			{
				nalUnits[1] |= 5;
			}
			else if (frameType == FrameType.FPFRAME)
			{
				nalUnits[1] |= 1;
			}

			// Overwrite Type with 29 (FU-B)
			nalUnits[0] |= 29;

			return nalUnits;
		}

		internal static byte[] CreateNALunitTypeOctetsForH265_NALUnit(FrameType frameType, bool startOfNal, bool endOfNal, int nalUnitType)
		{
			// Payload header for H265 temporal is:
			//      +---------------+---------------+
			//		|0|1|2|3|4|5|6|7|0|1|2|3|4|5|6|7|
			//		+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
			//		|F|   Type    |  LayerID  | TID |
			//		+-------------+-----------------+
			// Is set always to these fix values.
			// Then each NAL Unit gets a FU Header
			//  +---------------+
			//	 0 1 2 3 4 5 6 7
			//	+-+-+-+-+-+-+-+-+
			//	|S|E|  FuType   |
			//	+---------------+

			var nalUnits = new byte[3];
			// 0x62 0x01 is type 49 (FU), layer 0 and TID 1.
			nalUnits[0] = 0x62;
			nalUnits[1] = 0x01;

			var arr = new BitArray(8);
			arr.Set(7, startOfNal);
			arr.Set(6, endOfNal);
			arr.CopyTo(nalUnits, 2);

			if (frameType == FrameType.FIFRAME)
			{
				// For I-frames the caller supplies the FU type. P-frames use 1 and SEI uses 39.
				nalUnits[2] |= (byte)nalUnitType;
			}
			else if (frameType == FrameType.FPFRAME)
			{
				nalUnits[2] |= 1;
			}
			else if (frameType == FrameType.SEI)
			{
				nalUnits[2] |= 39;
			}

			return nalUnits;
		}

		internal static byte[] CreateNALUnitTypeOctetsForH265_SingleNALUnit()
		{
			// Payload header for H265 temporal is:
			//      +---------------+---------------+
			//		|0|1|2|3|4|5|6|7|0|1|2|3|4|5|6|7|
			//		+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
			//		|F|   Type    |  LayerID  | TID |
			//		+-------------+-----------------+
			// Is set always to these fix values.
			return [0x02, 0x01];
		}
	}
}
