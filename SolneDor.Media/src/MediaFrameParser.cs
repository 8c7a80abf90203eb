/*
 * Fills a MediaFrame that holds a received byte array with its codec, its size and the position of
 * its payload. The payload is exposed through ArraySegments into the original array, not copied.
 * ParseMediaFrameHeader is the entry point: it skips frames already marked as parsed and sends
 * video frames either to the header-based parser or to the JPEG-only parser, depending on
 * CheckForSolneDor6MediaFrameHeader. Audio frames go to ParseAudioFrameData, and the frame is then
 * marked as parsed. Both header parsers read the same field layout, and a 4-byte stream header,
 * recognised by a magic value, shifts every later field by 4 bytes. JPEG dimensions come from
 * walking the JPEG marker chain to the SOF0 segment.
 */
using System;
using System.Drawing;
using SolneDor.Base;
using System.Diagnostics;


namespace SolneDor.Media
{
	/// <summary>
	/// Helper class to parse MediaFrame received from Server and retrieve informations about media type, image size, audio codec etc.
	/// </summary>
	public class MediaFrameParser
	{
		/// <summary>
		/// A single logger, named after the declaring type found through reflection, is shared by
		/// every static method.
		/// </summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Tries to parse the Mediaframe in order to get the video header information from tha frameheader like resolution etc.
		/// Fills the mediaframe with these infos if succeeded.
		/// </summary>
		/// <param name="mediaFrame"></param>
		/// <returns>true if Header sucessfully parsed</returns>
		public static bool ParseMediaFrameHeader(ref MediaFrame mediaFrame)
		{
			return ParseMediaFrameHeader(ref mediaFrame, string.Empty);
		}

		/// <summary>
		/// Tries to parse the Mediaframe in order to get the video header information from tha frameheader like resolution etc.
		/// Fills the mediaframe with these infos if succeeded.
		/// </summary>
		/// <param name="mediaFrame"></param>
		/// <param name="cameraName"> only usefull for error messages </param>
		/// <returns>true if Header sucessfully parsed</returns>
		public static bool ParseMediaFrameHeader(ref MediaFrame mediaFrame, string cameraName)
		{


			// A frame already marked as parsed returns true at once and is not parsed again.
			if (mediaFrame.MediaFrameHeaderParsed == true)
			{
				return true;
			}

			bool parseSuccess = true;

            try
            {
                if (mediaFrame.FrameType == FrameType.Video)
                {
                    // Any array that lacks the magic value goes to the JPEG-only path.
                    if (CheckForSolneDor6MediaFrameHeader(ref mediaFrame))
                    {
                        if (!ParseVideoFrameData(ref mediaFrame, cameraName))
                        {
                            // This early return skips the MediaFrameHeaderParsed assignment below,
                            // so the same frame is parsed again on the next call.
                            return false;
                        }
                    }
                    else
                    {
                        ParseSolneDor5JPEGVideoFrameData(ref mediaFrame);
                    }
                }
                else if (mediaFrame.FrameType == FrameType.Audio)
                {
                    ParseAudioFrameData(ref mediaFrame);
                }
                else if (mediaFrame.IsVideoFrame == true)
                {
                    ParseVideoFrameData(ref mediaFrame, cameraName);
                }
            }
            catch (Exception e)
            {
                Log.Warn("ParseMediaFrameHeader", "Exception parsing the Media Frame Header. Exception: " + e);
                parseSuccess = false;
            }

            // This line is also reached after an exception, so a frame that threw is marked as
            // parsed and later calls return true for it.
            mediaFrame.MediaFrameHeaderParsed = true;


			return parseSuccess;
		}

		public static bool CheckForSolneDor6MediaFrameHeader(ref MediaFrame newMediaFrame)
		{
			var bArray = newMediaFrame.FrameData as Byte[];
			// When FrameData is null or is not a byte array, the frame counts as having the header
			// and goes to ParseVideoFrameData.
			if (bArray == null) return true;

			//check if the 3rd and 4th bytes of the array (after the timestamps) contain the STREAM_HEADER_MAGIC number. If so, its a header:
			UInt32 streamHeaderMagic = 6219756;

			// The magic is read with the same 3-byte ReadIntX width that the parse methods use for
			// their first field.
			UInt32 magicInFrame = (UInt32)ByteArraySerializer.ReadIntX(bArray, 3, 0);


			if (magicInFrame == streamHeaderMagic)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Errors are logged here and not rethrown, and the size check returns early. In both cases
		/// ParseMediaFrameHeader still returns true for the audio frame.
		/// </summary>
		private static void ParseAudioFrameData(ref MediaFrame newMediaFrame)
		{

			int FrameSize = 0;
			short bitrate = 0;
			try
			{
				Byte[] byteArray = newMediaFrame.FrameData as Byte[];

				int arrayOffset = 0;
				int offset = 0;

				UInt32 headerinfo = (UInt32)ByteArraySerializer.ReadIntX(byteArray, 3, ref offset);

				UInt32 version = (UInt32)ByteArraySerializer.ReadIntX(byteArray, 1, ref offset);
				// The stream indicator is the upper nibble of the version byte: 0x41 gives (0x41 &
				// 0xF0) >> 4 = 4.
				UInt32 mediaHeaderStreamIndicator = (version & 0xF0) >> 4;

				// When the magic is present, every later field moves 4 bytes. A wrong indicator is
				// only logged and parsing carries on.
				if (headerinfo == 6219756)
				{
					arrayOffset = 4;

					if (mediaHeaderStreamIndicator != 4)
					{
						Log.Error("ParseAudioFrameData", "Header hierachy wrong, expected 4 but parsed " + version);
					}
				}

				// Codec and bitrate are each a single byte read as 0..255. The bitrate byte counts
				// in steps of 8, so a stored 16 becomes 128.
				Int16 codec = BitConverter.ToInt16(new Byte[2] { byteArray[4 + arrayOffset], 0 }, 0);
				bitrate = (Int16)(BitConverter.ToInt16(new Byte[2] { byteArray[5 + arrayOffset], 0 }, 0) * 8);

				// The payload length is a 4-byte value at offset 8, or 12 with the header. The
				// payload starts right after it, at 12 or 16.
				FrameSize = ByteArraySerializer.ReadInt4(byteArray, 8 + arrayOffset);

				// The size must fit in the bytes after the length field: a 100-byte frame with the
				// header allows at most 100 - 16 = 84. On failure no segment, codec or bitrate is
				// set.
				if (FrameSize < 0 || FrameSize > byteArray.Length - (12 + arrayOffset))
				{
					Log.Error("ParseAudioFrameData", "Invalid audio frame size: " + FrameSize.ToString() + ", frame length: " + byteArray.Length.ToString());
					return;
				}

				newMediaFrame.MediaFrameDataArraySegment = new ArraySegment<Byte>(byteArray, 12 + arrayOffset, FrameSize);
				// A zero bitrate is replaced by a default for the codec: 64 for both G711
				// variants, 128 for AAC and PCM, and 32 for the rest. Codec numbers not listed
				// become Unknown and keep the bitrate as read.
				switch (codec)
				{
					case 0:
						newMediaFrame.MediaCodec = MediaCodec.Unknown;
						if (bitrate == 0)
							bitrate = 32;
						break;
					case 1:
						newMediaFrame.MediaCodec = MediaCodec.G711µLaw;
						if (bitrate == 0)
							bitrate = 64;
						break;
					case 2:
						newMediaFrame.MediaCodec = MediaCodec.G726;
						if (bitrate == 0)
							bitrate = 32;
						break;
					case 3:
						newMediaFrame.MediaCodec = MediaCodec.AAC;
						if (bitrate == 0)
							bitrate = 128;
						break;
					case 4:
						newMediaFrame.MediaCodec = MediaCodec.PCM;
						if (bitrate == 0)
							bitrate = 128;
						break;
					case 9:
						newMediaFrame.MediaCodec = MediaCodec.G711aLaw;
						if (bitrate == 0)
							bitrate = 64;
						break;
					default:
						newMediaFrame.MediaCodec = MediaCodec.Unknown;
						break;
				}

				newMediaFrame.AudioBitrate = bitrate;
			}
			catch (Exception e)
			{
				Log.Error("ParseAudioFrameData", "FrameSize:" + FrameSize.ToString() + " Exception: " + e.Message + e.StackTrace.ToString());
			}
		}

		/// <summary>
		/// Returns true both for frames it parses and for frames it leaves alone: a non-video last
		/// frame, null data, or an unknown codec. It returns false for invalid sizes or lengths and
		/// for a corrupt MJPEG frame.
		/// </summary>
		private static bool ParseVideoFrameData(ref MediaFrame newMediaFrame, string cameraName)
		{
            if (newMediaFrame.LastFrame && newMediaFrame.IsVideoFrame == false)
            {
                return true;
            }
			if (newMediaFrame.FrameData == null)
			{
				return true;
			}

			Byte[] byteArray = newMediaFrame.FrameData as Byte[];
			int imageArrayLength = byteArray.Length;

			int arrayOffset = 0;
			int offset = 0;

			UInt32 headerinfo = (UInt32)ByteArraySerializer.ReadIntX(byteArray, 3, ref offset);


			UInt32 version = (UInt32)ByteArraySerializer.ReadIntX(byteArray, 1, ref offset);
			UInt32 mediaHeaderStreamIndicator = (version & 0xF0) >> 4;


			if (headerinfo == 6219756)
			{
				arrayOffset = 4;

				if (mediaHeaderStreamIndicator != 4)
				{
					Log.Error("ParseVideoFrameData", "Header hierachy wrong, expected 4 but parsed " + version);
				}
			}

			Int16 codec = BitConverter.ToInt16(new Byte[2] { byteArray[4 + arrayOffset], 0 }, 0);
			switch (codec)
			{
				case 0:
					newMediaFrame.MediaCodec = MediaCodec.Unknown;
					break;

				case 5:
					newMediaFrame.MediaCodec = MediaCodec.MPEG4;
					break;
				case 6:
					newMediaFrame.MediaCodec = MediaCodec.H264;
					break;
				case 7:
					newMediaFrame.MediaCodec = MediaCodec.H263;
					break;
				case 8:
					newMediaFrame.MediaCodec = MediaCodec.H263VCS;
					break;
				case 10:
					newMediaFrame.MediaCodec = MediaCodec.MJPEG;
					break;
				case 11:
					newMediaFrame.MediaCodec = MediaCodec.MxPEG;
					break;
				case 20:
					newMediaFrame.MediaCodec = MediaCodec.H265;
					break;
				default:
					newMediaFrame.MediaCodec = MediaCodec.Unknown;
					break;
			}

			// Unknown codecs leave Width, Height and the segments untouched.
			if (newMediaFrame.MediaCodec == MediaCodec.Unknown ||
				newMediaFrame.MediaCodec == MediaCodec.Undefined)
			{
				return true;
			}

			// Width is the 2-byte field at offset 0 and height the one at offset 2, both shifted
			// by 4 when the header is present.
			short width = ByteArraySerializer.ReadInt2(byteArray, 0 + arrayOffset);
			short height = ByteArraySerializer.ReadInt2(byteArray, 2 + arrayOffset);

			if (newMediaFrame.MediaCodec == MediaCodec.H263VCS && height == 292)
				height = 288;

			// The remainder is added to the width: 642 % 4 = 2, which gives 644.
			if (width % 4 != 0)
			{
				short adjust = (short)(width % 4);
				width += adjust;
				Log.Debug("ParseVideoFrameData", "Image width can not be divided by 4. It was adjusted to " + width);
			}

			newMediaFrame.Width = width;
			newMediaFrame.Height = height;

			// This check comes after the assignment, so a rejected frame still carries the invalid
			// width and height.
			if ((width <= 0) || (height <= 0))
			{
				Log.Error("ParseVideoFrameData", "Invalid image resolution: " + width.ToString() + ", " + height.ToString());
				return false;
			}

			// From here on the layout is a 4-byte length followed by image data, then optionally a
			// second 4-byte length and its data. With the header, the first length sits at offset
			// 12.
			int offsetTmp = arrayOffset + 8;  //now at first frame position, videoframe is split in 2 parts since motion detection data follows image data.
			int imageDataLen2 = 0;
			int offsetTmp2 = 0;

			Int32 imageDataLen1 = ByteArraySerializer.ReadInt4(byteArray, offsetTmp); //read the size of the current Image Frame

			offsetTmp = offsetTmp + 4; // int32

			// The first part must fit after its length field: a 1000-byte array without the header
			// allows up to 1000 - 12 = 988 bytes.
			if (imageDataLen1 < 0 || imageDataLen1 > imageArrayLength - offsetTmp)
			{
				Log.Error("ParseVideoFrameData", "Invalid image data length: " + imageDataLen1.ToString() + ", frame length: " + imageArrayLength.ToString());
				return false;
			}

			int offsetTmp1 = offsetTmp;

			offsetTmp = offsetTmp + imageDataLen1; //add length of frame to get the offset for image data size



			// A second part is read only if bytes remain after the first one.
			if (offsetTmp < imageArrayLength)
			{
				imageDataLen2 = ByteArraySerializer.ReadInt4(byteArray, offsetTmp);
				offsetTmp = offsetTmp + 4; // int32

				if (imageDataLen2 > imageArrayLength - offsetTmp)
				{
					Log.Error("ParseVideoFrameData", "Invalid image data length: " + imageDataLen2.ToString() + ", frame length: " + imageArrayLength.ToString());
					return false;
				}

				offsetTmp2 = offsetTmp;

				offsetTmp = offsetTmp + imageDataLen2;

				// A length mismatch is only logged; both segments are still set below.
				if (offsetTmp != imageArrayLength)
				{
					// Error occured while parsing
					Log.Error("ParseVideoFrameData", "Error reconstructing Frame");
				}
			}

			//memory efficient implementation vor going over from byte[] copy to array segment
			newMediaFrame.MediaFrameDataArraySegment = new ArraySegment<Byte>(byteArray, offsetTmp1, imageDataLen1);

			// A second length of zero leaves MediaFrameDataArraySegment2 unset.
			if (imageDataLen2 > 0)
			{
				newMediaFrame.MediaFrameDataArraySegment2 = new ArraySegment<Byte>(byteArray, offsetTmp2, imageDataLen2);
			}


			if (newMediaFrame.MediaCodec == MediaCodec.MJPEG)
			{
				Int16 jpegWidth = 0;
				Int16 jpegHeight = 0;

				// The JPEG is searched from the segment's offset within the whole array, and the
				// search runs to the end of the array, not to the end of the segment.
				GetSizeFromJPEG(newMediaFrame.MediaFrameDataArraySegment.Array, newMediaFrame.MediaFrameDataArraySegment.Offset, ref jpegWidth, ref jpegHeight);


				// If no SOF0 segment is found, both values stay 0 and fail this check. The 8192
				// bound drops frames whose JPEG size is out of range.
				if (jpegHeight <= 0 ||
					jpegWidth <= 0 ||
					jpegHeight > 8192 ||
					jpegWidth > 8192)
				{
					Log.Info("ParseVideoFrameData", "JPEG Size corrupt. DM Size: " +
						newMediaFrame.Width + " x " + newMediaFrame.Height +
						" JPEG size: " + jpegWidth + " x " + jpegHeight + " Camera: " + cameraName);
					return false;
				}

				// When the header size and the JPEG size disagree, the JPEG size is kept.
				if (jpegHeight != newMediaFrame.Height ||
					jpegWidth != newMediaFrame.Width)
				{
					Log.Info("ParseVideoFrameData", "DM Video Size and JPEG Size differ. DM Size: " +
						newMediaFrame.Width + " x " + newMediaFrame.Height +
						" JPEG size: " + jpegWidth + " x " + jpegHeight + " Camera: " + cameraName);
					newMediaFrame.Height = jpegHeight;
					newMediaFrame.Width = jpegWidth;
				}

				if (newMediaFrame.Width > 8192 || newMediaFrame.Height > 8192)
				{
					Log.Info("ParseVideoFrameData", "Drop corrupt JPEG Frame with : " +
						newMediaFrame.Width + " x " + newMediaFrame.Height + " Camera: " + cameraName);
					return false;
				}

			}
			return true;
		}

		/// <summary>
		/// Handles video frames that have no stream header by treating the whole array as one JPEG
		/// image.
		/// </summary>
		public static void ParseSolneDor5JPEGVideoFrameData(ref MediaFrame newMediaFrame)
		{
			Byte[] imageArray = newMediaFrame.FrameData as Byte[];
			int imageArrayLength = imageArray.Length;

			newMediaFrame.MediaCodec = MediaCodec.MJPEG;
			// These 640 x 480 defaults survive only when the array is not a JPEG, meaning it is
			// shorter than 2 bytes or does not start with FF D8. Otherwise GetSizeFromJPEG resets
			// them to 0 and fills them only from an SOF0 segment.
			Int16 width = 640;
			Int16 height = 480;

			GetSizeFromJPEG(imageArray, ref width, ref height);
            


			newMediaFrame.Width = width;
			newMediaFrame.Height = height;
			

			// A JPEG without an SOF0 segment stops here with 0 x 0 stored and no segment set.
			if ((width <= 0) || (height <= 0))
			{
				Log.Error("ParseVideoFrameData", "Invalid image resolution: " + width.ToString() + ", " + height.ToString());
				return;
			}

			int offset = 0;

			newMediaFrame.MediaFrameDataArraySegment = new ArraySegment<Byte>(imageArray, offset, (int)imageArrayLength);
			

		}





		/// <summary>
		/// Reads a big-endian 16-bit value, the byte order JPEG uses: the bytes 0x01 0xE0 give 1 *
		/// 256 + 224 = 480.
		/// </summary>
		private static Int32 GetInt2(Byte[] b, Int32 offset)
		{
			Byte n1 = b[offset];
			Byte n2 = b[offset + 1];
			return n1 * 256 + n2;
		}

		/// <summary>
		/// Walks the JPEG segments after the FF D8 start marker and takes the size from the first
		/// SOF0 (FF C0) segment. It returns 0 on success, -1 when the data does not start with FF
		/// D8, and -2 when no SOF0 segment is reached.
		/// </summary>
		public static int GetSizeFromJPEG(Byte[] jpg, ref Int16 width, ref Int16 height)
		{
			// return 0=OK, -1/-2=Invalid JPEG, 

			if (jpg.Length < 2) return -1; // No JPEG
			if ((jpg[0] != 0xFF) | (jpg[1] != 0xD8)) return -1; // No JPEG

			int offset = 2;
			int blockLength = 0;
			width = 0;
			height = 0;

			while (offset + 1 < jpg.Length)
			{
				// Any byte other than FF where a marker should begin ends the walk, and the method
				// returns -2.
				if (jpg[offset] != 0xFF) break; // Bad Jpeg

				if (jpg[offset + 1] == 0xC0)
				{
					// SOF0, SOF0=baseline
					if (offset + 8 >= jpg.Length) break; // Bad Jpeg
					// In SOF0 the marker and the 2-byte length are followed by a precision byte,
					// so height sits at +5 and width at +7.
					height = (Int16)GetInt2(jpg, offset + 5);
					width = (Int16)GetInt2(jpg, offset + 7);
					return 0;
				}

				// jump to next marker
				if (offset + 3 >= jpg.Length) break; // Bad Jpeg
				blockLength = GetInt2(jpg, offset + 2);

				// A segment length counts its own two length bytes but not the marker: at offset
				// 2, FF E0 with length 16 moves the walk to 2 + 16 + 2 = 20.
				offset = offset + blockLength + 2; // next marker
			}

			return -2;  // Not found
		}


		/// <summary>
		/// Performs the same marker walk as the public overload but starts at an offset inside a
		/// larger array, so the JPEG inside an ArraySegment can be read without copying.
		/// </summary>
		private static int GetSizeFromJPEG(Byte[] jpg, int offset, ref Int16 width, ref Int16 height)
		{
			// return 0=OK, -1/-2=Invalid JPEG, 
			if (offset < 0 || offset + 1 >= jpg.Length) return -1; // No JPEG
			if ((jpg[offset] != 0xFF) | (jpg[offset + 1] != 0xD8)) return -1; // No JPEG

			int offset1 = offset + 2;
			int blockLength = 0;
			width = 0;
			height = 0;

			while (offset1 + 1 < jpg.Length)
			{
				if (jpg[offset1] != 0xFF) break; // Bad Jpeg

				if (jpg[offset1 + 1] == 0xC0)
				{
					// SOF0, SOF0=baseline
					if (offset1 + 8 >= jpg.Length) break; // Bad Jpeg

					height = (Int16)GetInt2(jpg, offset1 + 5);
					width = (Int16)GetInt2(jpg, offset1 + 7);
					return 0;
				}

				// jump to next marker
				if (offset1 + 3 >= jpg.Length) break; // Bad Jpeg
				blockLength = GetInt2(jpg, offset1 + 2);

				offset1 = offset1 + blockLength + 2; // next marker
			}

			return -2; // Not found
		}
	}
}
