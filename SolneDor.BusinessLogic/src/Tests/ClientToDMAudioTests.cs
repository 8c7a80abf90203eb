/*
 * Tests the client-to-device audio path: raw PCM from a WAV file is cut into 320-byte chunks,
 * encoded with G.711 A-law and µ-law, and the output is compared byte for byte with reference
 * files. Init builds the chunk list before each test, and every test reads from it, so the input
 * file must give at least one full chunk. The later tests wrap the first chunk in successive
 * layers: CreateAndAddMediaFrameHeader puts a 16-byte media header in front of the payload,
 * ImageStreamHelper builds a 20-byte content header for that framed data, and
 * CreateImageStreamBytes adds a 26-byte outer header in front of both. Each layer's fields are
 * decoded at fixed offsets and checked, then compared with a literal byte array.
 */
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.MediaStream;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolneDor.BusinessLogic.Tests
{
    [TestFixture]
    public class ClientToDMAudioTests
    {
        /// <summary>
        /// Size of each PCM chunk fed to the encoders; each 320-byte chunk encodes to 160 bytes,
        /// one output byte per two input bytes.
        /// </summary>
        private int ChunkLength = 320;
        private byte[] PcmTestData;
        /// <summary>
        /// Rebuilt by Init before every test, so a test can never see chunks left over from another
        /// test.
        /// </summary>
        private List<byte[]> PcmTestDataChunks = new List<byte[]>();

        /// <summary>
        /// Fixed WAV header written ahead of the encoded A-law bytes. Its size fields are constants
        /// and are not recomputed from the encoded length, so the output can only match the
        /// reference file if that file carries these same header bytes.
        /// </summary>
        private static byte[] ALawWavHeader = new byte[]
        {
                0x52, 0x49, 0x46, 0x46, // ChunkId RIFF
                0x72, 0xB7, 0x03, 0x00, // ChunkSize
                0x57, 0x41, 0x56, 0x45, 0x66, 0x6d, 0x74, 0x20, // RIFF type - WAVE, mit Format tag
                0x12, 0x00, 0x00, 0x00, // length of format data (18 bytes)
                0x06, 0x00, // FormatTag  
                0x01, 0x00, // Channel
                0x40, 0x1F, 0x00, 0x00, // SamplesPerSecond
                0x40, 0x1F, 0x00, 0x00, // AverageBytesPerSecond
                0x01, 0x00, // BlockAlign
                0x08, 0x00, // BitsPerSample
                0x00, 0x00, // extra format stuff (always 0x00)
                0x66, 0x61, 0x63, 0x74, 0x04, 0x00, 0x00, 0x00, // "fact" chunk - general info
                0x40, 0xB7, 0x03, 0x00,
                0x64, 0x61, 0x74, 0x61, // "data" chunk -  audio data
                0x40, 0xB7, 0x03, 0x00
        };

        /// <summary>
        /// Identical to ALawWavHeader except for the FormatTag field.
        /// </summary>
        private static byte[] MuLawWavHeader = new byte[]
        {
                0x52, 0x49, 0x46, 0x46, // ChunkId RIFF
                0x72, 0xB7, 0x03, 0x00, // ChunkSize
                0x57, 0x41, 0x56, 0x45, 0x66, 0x6d, 0x74, 0x20, // RIFF type - WAVE, mit Format tag
                0x12, 0x00, 0x00, 0x00, // length of format data (18 bytes)
                0x07, 0x00, // FormatTag 
                0x01, 0x00, // Channel
                0x40, 0x1F, 0x00, 0x00, // SamplesPerSecond
                0x40, 0x1F, 0x00, 0x00, // AverageBytesPerSecond
                0x01, 0x00, // BlockAlign
                0x08, 0x00, // BitsPerSample
                0x00, 0x00, // extra format stuff (always 0x00)
                0x66, 0x61, 0x63, 0x74, 0x04, 0x00, 0x00, 0x00, // "fact" chunk - general info
                0x40, 0xB7, 0x03, 0x00,
                0x64, 0x61, 0x74, 0x61, // "data" chunk -  audio data
                0x40, 0xB7, 0x03, 0x00
        };

        [SetUp]
        public void Init()
        {
            PcmTestData = File.ReadAllBytes("Tests\\Durchsage.wav");
            int offset = 44; // filter 44 Byte static WavHeader data
            PcmTestDataChunks = new List<byte[]>();
            // The strict comparison drops any trailing partial chunk, and also a final chunk that
            // would end exactly at the file end. For example, a 364-byte file gives 44 + 320 =
            // 364, which is not less than 364, so no chunks are made and every test's [0] index
            // fails.
            while (offset + ChunkLength < PcmTestData.Length)
            {
                var pcmByteChunk = new byte[ChunkLength];
                Buffer.BlockCopy(PcmTestData, offset, pcmByteChunk, 0, ChunkLength);
                offset += ChunkLength;
                PcmTestDataChunks.Add(pcmByteChunk);
            }
        }

        [Test]
        public void CheckaLawEncoding()
        {
            // Only the first chunk is checked for length here; the full run below checks the
            // content.
            var result = G711aLawEncoder.ALawEncode(PcmTestDataChunks[0]);

            Assert.NotNull(result, "The resulting byte array should not be null");
            Assert.True(result.Length == 160, "The resulting byte array does not have the expected length");

            var ReferenceData = File.ReadAllBytes("Tests\\G711alawReference.wav");

            byte[] NewData;
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(ALawWavHeader, 0, ALawWavHeader.Length);
                // Each chunk is encoded separately and the pieces are appended in order, so the
                // reference must have been made with the same 320-byte chunking and the same
                // dropped tail.
                foreach (var chunk in PcmTestDataChunks)
                {
                    var data = G711aLawEncoder.ALawEncode(chunk);
                    ms.Write(data, 0, data.Length);
                }
                NewData = ms.ToArray();
            }
            // Written to the current working directory before the comparison, so the file exists
            // even when the assertion fails.
            File.WriteAllBytes("G711alawdata.wav", NewData);

            // The comparison covers the whole file, header included, so a change to the header
            // constants or to the chunk size also breaks this test.
            Assert.True(ReferenceData.SequenceEqual(NewData), "encoded data is not equal to expected byte array");
        }

        [Test]
        public void CheckmuLawEncoding()
        {
            // Same steps as the A-law test, using the µ-law encoder, header and reference file.
            var result = G711MuLawEncoder.MuLawEncode(PcmTestDataChunks[0]);

            Assert.NotNull(result, "The resulting byte array should not be null");
            Assert.True(result.Length == 160, "The resulting byte array does not have the expected length");

            var ReferenceData = File.ReadAllBytes("Tests\\G711mulawReference.wav");

            byte[] NewData;
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(MuLawWavHeader, 0, MuLawWavHeader.Length);
                foreach (var chunk in PcmTestDataChunks)
                {
                    var data = G711MuLawEncoder.MuLawEncode(chunk);
                    ms.Write(data, 0, data.Length);
                }
                NewData = ms.ToArray();
            }
            // Written before the assertion, as in the A-law test.
            File.WriteAllBytes("G711mulawdata.wav", NewData);

            Assert.True(ReferenceData.SequenceEqual(NewData), "encoded data is not equal to expected byte array");
        }

        [Test]
        public void CheckCreatedMediaFrameHeader()
        {
            // A fixed date keeps the timestamp constant, so header bytes derived from it can be
            // compared with literals.
            var ts = TimeConversion.DateTimeToLong(new DateTime(2017, 1, 20, 15, 30, 00));

            MediaFrame mediaFrame = new MediaFrame(PcmTestDataChunks[0], ts, FrameType.MPEG4_FRAME_TYPE_IFRAME, Error.OK);
            mediaFrame.AudioBitrate = 128;
            mediaFrame.Continue = true;
            mediaFrame.MediaCodec = MediaCodec.PCM;

            // Replaces FrameData through the ref parameter with the 16-byte media header followed
            // by the 320-byte payload, which gives the 336 checked below.
            MediaFrame.CreateAndAddMediaFrameHeader(ref mediaFrame);

            byte[] newData = mediaFrame.FrameData as byte[];

            Assert.NotNull(newData, "The resulting byte array should not be null");
            Assert.True(newData.Length == 336, "The resulting byte array does not have the expected length");

            var offset = 0;

            // This overload advances offset through ref: after the 3-byte marker offset is 3, and
            // after the next 1-byte read it is 4.
            var mediaFrameHeaderMarker = (uint)ByteArraySerializer.ReadIntX(newData, 3, ref offset);
            Assert.True(mediaFrameHeaderMarker == 6219756, "Header Magic does not start with expected bytes");

            var mediaFrameHierarchyLevel = (uint)ByteArraySerializer.ReadIntX(newData, 1, ref offset);
            // The hierarchy level sits in the upper nibble of byte 3; the media header carries
            // level 4.
            var mediaFrameHierarchyLevelResult = (mediaFrameHierarchyLevel & 0x0F0) >> 4;
            Assert.True(mediaFrameHierarchyLevelResult == 4, "Hierarchy Level is not the expected one");

            // The fixed fields are read at base index plus 4: codec at byte 8, bitrate at byte 9
            // and frame size at bytes 12 to 15.
            int extradataOffset = 4;
            // The single byte is padded with a zero high byte so that BitConverter reads it as a
            // 16-bit value equal to that byte on a little-endian machine.
            var codectest = BitConverter.ToInt16(new byte[] { newData[(4 + extradataOffset)], 0 }, 0);
            Assert.True(codectest == MediaCodec.PCM.Value, "Not the expected Codec");

            // Bitrate is stored divided by 8, so an expected 128 means the stored byte is 16.
            var bitratetest = BitConverter.ToInt16(new byte[] { newData[(5 + extradataOffset)], 0 }, 0) * 8;
            Assert.True(bitratetest == 128, "Not the expected bitrate");

            // The frame size recorded is the payload length (320), not the framed length (336).
            int framesizetest = ByteArraySerializer.ReadInt4(newData, 8 + extradataOffset); // Framesize
            Assert.True(framesizetest == 320, "Not the expected framesize");

            // Only the first 16 bytes, the media header, are compared; the payload is PCM that
            // this test does not check.
            var CalculatedMediaFrameHeader = new byte[16];
            Buffer.BlockCopy(newData, 0, CalculatedMediaFrameHeader, 0, 16);

            var ExpectedMediaFrameHeader = new byte[] {
                (byte)0x5E, (byte)0xE7, (byte)0xEC, (byte)0x41, (byte)0xFF, (byte)0xFF, (byte)0xFF, (byte)0xFF, (byte)0x04, (byte)0x10, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x40
            };

            Assert.True(ExpectedMediaFrameHeader.SequenceEqual(CalculatedMediaFrameHeader), "Media Frame data is not equal to expected byte array");
        }

        [Test]
        public void CheckCreatedContentFrameHeader()
        {
            var ts = TimeConversion.DateTimeToLong(new DateTime(2017, 1, 20, 15, 30, 00));

            MediaFrame mediaFrame = new MediaFrame(PcmTestDataChunks[0], ts, FrameType.MPEG4_FRAME_TYPE_IFRAME, Error.OK);
            mediaFrame.AudioBitrate = 128;
            mediaFrame.Continue = true;
            mediaFrame.MediaCodec = MediaCodec.PCM;
            // The same framed MediaFrame as in the previous test is the input here, so the content
            // header describes the 336-byte data.
            MediaFrame.CreateAndAddMediaFrameHeader(ref mediaFrame);

            var CreatedContentFrameHeader = ImageStreamHelper.CreateContentFrameHeaderBytes(mediaFrame);

            Assert.NotNull(CreatedContentFrameHeader, "The resulting byte array should not be null");
            Assert.True(CreatedContentFrameHeader.Length == 20, "The resulting byte array does not have the expected length");

            var offset = 0;
            // This overload takes offset by value and does not advance it, so every later field
            // sets its offset explicitly: marker 0-2, level 3, timestamp 4-11, frame type 12-15,
            // size 16-19.
            var mediaFrameHeaderMarker = (uint)ByteArraySerializer.ReadIntX(CreatedContentFrameHeader, 3, offset);
            Assert.True(mediaFrameHeaderMarker == 6219756, "Header Magic does not start with expected bytes");

            offset = 3;
            var mediaFrameHierarchyLevel = (int)ByteArraySerializer.ReadIntX(CreatedContentFrameHeader, 1, offset);
            var mediaFrameHierarchyLevelResult = (mediaFrameHierarchyLevel & 0x0F0) >> 4;
            // The content header carries hierarchy level 3 in the same nibble position as the
            // media header.
            Assert.True(mediaFrameHierarchyLevelResult == 3, "Hierarchy Level is not the expected one");

            offset = 4;
            var timeStamp = (long)ByteArraySerializer.ReadIntX(CreatedContentFrameHeader, 8, offset);
            Assert.True(timeStamp == ts, "Not the expected timestamp");

            offset = 12;
            // The frame type copied into the header is the one passed to the MediaFrame
            // constructor, even though the payload is audio.
            var frameType = (FrameType)(int)ByteArraySerializer.ReadIntX(CreatedContentFrameHeader, 4, offset);
            Assert.True(frameType == FrameType.MPEG4_FRAME_TYPE_IFRAME, "Not the expected frametype");

            offset = 16;
            var dataSize = (int)ByteArraySerializer.ReadIntX(CreatedContentFrameHeader, 4, offset);
            // The data size counts the media header plus the payload (16 + 320).
            Assert.True(dataSize == 336, "Not the expected dataSize");

            var ExpectedContentFrameHeader = new byte[] {
                (byte)0x5E, (byte)0xE7, (byte)0xEC, (byte)0x31, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x59, (byte)0xBC,(byte)0x48,(byte)0xBA,(byte)0x40,
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x10, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x50
            };

            Assert.True(ExpectedContentFrameHeader.SequenceEqual(CreatedContentFrameHeader), "ContentFrame header is not equal to expected byte array");
        }

        [Test]
        public void CheckCreatedImageStreamBytes()
        {
            var ts = TimeConversion.DateTimeToLong(new DateTime(2017, 1, 20, 15, 30, 00));

            MediaFrame mediaFrame = new MediaFrame(PcmTestDataChunks[0], ts, FrameType.MPEG4_FRAME_TYPE_IFRAME, Error.OK);
            var sessionID = (ulong)666;
            ushort transactionID = 12345;
            var frameNumber = 723;
            mediaFrame.AudioBitrate = 128;
            mediaFrame.Continue = true;
            mediaFrame.MediaCodec = MediaCodec.PCM;
            MediaFrame.CreateAndAddMediaFrameHeader(ref mediaFrame);

            // Wraps the framed MediaFrame again, adding session, transaction and frame-number
            // fields in front of its content header.
            var createdImageStreamBytes = ImageStreamHelper.CreateImageStreamBytes(mediaFrame, sessionID, transactionID, frameNumber);

            Assert.NotNull(createdImageStreamBytes, "The resulting byte array should not be null");
            // 382 = 26-byte outer header + 20-byte content header + 336 bytes of framed data.
            Assert.True(createdImageStreamBytes.Length == 382, "The resulting byte array does not have the expected length");

            var offset = 0;
            var mediaFrameHeaderMarker = (uint)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 3, offset);
            Assert.True(mediaFrameHeaderMarker == 6219756, "Header Magic does not start with expected bytes");

            offset = 3;
            var mediaFrameHierarchyLevel = (int)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 1, offset);
            var mediaFrameHierarchyLevelResult = (mediaFrameHierarchyLevel & 0x0F0) >> 4;
            // The outer header carries hierarchy level 1.
            Assert.True(mediaFrameHierarchyLevelResult == 1, "Hierarchy Level is not the expected one");

            offset = 4;
            // Offsets follow the outer layout: session 4-11, transaction 12-13, frame number
            // 14-17, length 18-21, parsed offset 22-25.
            var SessionId = (ulong)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 8, offset);
            Assert.True(SessionId == sessionID, "SessionID is not the expected one");

            offset = 12;
            var TransactionID = (ushort)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 2, offset);
            Assert.True(TransactionID == transactionID, "TransactionID is not the expected one");

            offset = 14;
            var Framenumber = (int)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 4, offset);
            Assert.True(Framenumber == frameNumber, "Framenumber is not the expected one");

            offset = 18;
            var fileLength = (int)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 4, offset);
            // The length counts everything after the 26-byte outer header: 20 + 336 = 356.
            Assert.True(fileLength == 356, "Hierarchy Level is not the expected one");

            offset = 22;
            var parsedOffset = (int)ByteArraySerializer.ReadIntX(createdImageStreamBytes, 4, offset);
            Assert.True(parsedOffset == 0, "parsedOffset is not the expected one");

            // The literal holds the 26-byte outer header, then the same 20 content-header bytes
            // and 16 media-header bytes as the two previous tests, then the 320 PCM bytes of the
            // first chunk. Changing the input WAV file or the chunking therefore changes this
            // array.
            var ExpectedContenBytes = new byte[] {
                (byte)0x5E, (byte)0xE7, (byte)0xEC, (byte)0x11, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00,  (byte)0x02, (byte)0x9A,  (byte)0x30,  (byte)0x39,  (byte)0x00,  (byte)0x00,  (byte)0x02, (byte)0xD3,  (byte)0x00, (byte)0x00,
                (byte)0x01, (byte)0x64,   (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x5E, (byte)0xE7, (byte)0xEC, (byte)0x31, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x59, (byte)0xBC, (byte)0x48, (byte)0xBA, (byte)0x40, (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x10, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x50, (byte)0x5E, (byte)0xE7, (byte)0xEC, (byte)0x41, (byte)0xFF, (byte)0xFF, (byte)0xFF, (byte)0xFF, (byte)0x04, (byte)0x10, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x40,
                (byte)0x9D, (byte)0xFE, (byte)0x1D, (byte)0xFD, (byte)0xD0, (byte)0xFD, (byte)0xCC, (byte)0xFD, (byte)0xC9, (byte)0xFD, (byte)0xEB, (byte)0xFD, (byte)0xCC, (byte)0xFD, (byte)0x68, (byte)0xFD, (byte)0x3B, (byte)0xFE, (byte)0xFA, (byte)0xFD, (byte)0xE7, (byte)0xFD, (byte)0xD3, (byte)0xFD, (byte)0xB1, (byte)0xFD, (byte)0x06, (byte)0xFE, (byte)0x05, (byte)0xFE, (byte)0x04, (byte)0xFE, (byte)0x3E, (byte)0xFD, (byte)0xEF, (byte)0xFC, (byte)0x56, (byte)0xFE, (byte)0x75, (byte)0xFF, (byte)0x1B, (byte)0xFE, (byte)0xD0, (byte)0xFD, (byte)0x69, (byte)0xFD, (byte)0xE4, (byte)0xFD, (byte)0xFC, (byte)0xFD, (byte)0x62, (byte)0xFE, (byte)0x8C, (byte)0xFE, (byte)0x61, (byte)0xFE, (byte)0xB3, (byte)0xFE, (byte)0x07, (byte)0xFE, (byte)0xAF, (byte)0xFD, (byte)0x6E, (byte)0xFD, (byte)0xF2, (byte)0xFD, (byte)0xF1, (byte)0xFD, (byte)0xF8, (byte)0xFD, (byte)0xFD, (byte)0xFD, (byte)0xD0, (byte)0xFE, (byte)0x8D, (byte)0xFE, (byte)0x8F, (byte)0xFE, (byte)0xE8, (byte)0xFD, (byte)0x7A, (byte)0xFD, (byte)0x04, (byte)0xFE, (byte)0xFE, (byte)0xFD, (byte)0xFB, (byte)0xFD, (byte)0xA6, (byte)0xFD, (byte)0xBA, (byte)0xFE, (byte)0x60, (byte)0xFF, (byte)0x76, (byte)0xFF, (byte)0xF3, (byte)0xFE, (byte)0x2F, (byte)0xFE, (byte)0xF5, (byte)0xFE, (byte)0x07, (byte)0xFF, (byte)0x33, (byte)0xFE, (byte)0xF3, (byte)0xFD, (byte)0x4A, (byte)0xFE, (byte)0x2F, (byte)0xFF, (byte)0xB8, (byte)0xFE, (byte)0x55, (byte)0xFE, (byte)0x76, (byte)0xFE, (byte)0x2F, (byte)0xFF, (byte)0x05, (byte)0xFF, (byte)0x86, (byte)0xFE, (byte)0x19, (byte)0xFE, (byte)0x05, (byte)0xFE, (byte)0x79, (byte)0xFE, (byte)0xC2, (byte)0xFE, (byte)0xF3, (byte)0xFE, (byte)0xA3, (byte)0xFE, (byte)0xC9, (byte)0xFE, (byte)0x8B, (byte)0xFE, (byte)0x21, (byte)0xFE, (byte)0xDF, (byte)0xFD, (byte)0x48, (byte)0xFE, (byte)0xC2, (byte)0xFE, (byte)0xBE, (byte)0xFE, (byte)0x92, (byte)0xFE, (byte)0xBC, (byte)0xFE, (byte)0xBE, (byte)0xFE, (byte)0xA6, (byte)0xFE, (byte)0x6A, (byte)0xFE, (byte)0x5F, (byte)0xFE, (byte)0x80, (byte)0xFE, (byte)0xAA, (byte)0xFE, (byte)0x9C, (byte)0xFE, (byte)0x7E, (byte)0xFE, (byte)0xBA, (byte)0xFE, (byte)0xD5, (byte)0xFE, (byte)0xD2, (byte)0xFE, (byte)0x6F, (byte)0xFE, (byte)0x39, (byte)0xFE, (byte)0x4D, (byte)0xFE, (byte)0x49, (byte)0xFE, (byte)0x60, (byte)0xFE, (byte)0x88, (byte)0xFE, (byte)0xC9, (byte)0xFE, (byte)0xA4, (byte)0xFE, (byte)0x53, (byte)0xFE, (byte)0x32, (byte)0xFE, (byte)0x7E, (byte)0xFE, (byte)0xCA, (byte)0xFE, (byte)0xD4, (byte)0xFE, (byte)0xB5, (byte)0xFE, (byte)0xB1, (byte)0xFE, (byte)0xB4, (byte)0xFE, (byte)0xD1, (byte)0xFE, (byte)0xAB, (byte)0xFE, (byte)0x27, (byte)0xFE, (byte)0x7E, (byte)0xFE, (byte)0x9F, (byte)0xFE, (byte)0xB5, (byte)0xFE, (byte)0x85, (byte)0xFE, (byte)0x89, (byte)0xFE, (byte)0x99, (byte)0xFE, (byte)0xF9, (byte)0xFE, (byte)0xF0, (byte)0xFE, (byte)0xC9, (byte)0xFE, (byte)0xA1, (byte)0xFE, (byte)0x43, (byte)0xFE, (byte)0x72, (byte)0xFE, (byte)0xF8, (byte)0xFD, (byte)0xBF, (byte)0xFD, (byte)0xDC, (byte)0xFD, (byte)0x5A, (byte)0xFE, (byte)0x3E, (byte)0xFE, (byte)0x3B, (byte)0xFE, (byte)0x76, (byte)0xFE, (byte)0x71, (byte)0xFE, (byte)0xD6, (byte)0xFE, (byte)0xFE, (byte)0xFE, (byte)0x1D, (byte)0xFF, (byte)0x2F, (byte)0xFF, (byte)0x7C, (byte)0xFF, (byte)0xBA, (byte)0xFF, (byte)0x97, (byte)0xFF, (byte)0xEA, (byte)0xFE, (byte)0x6C, (byte)0xFE, (byte)0xA1, (byte)0xFE, (byte)0x84, (byte)0xFE, (byte)0x7F, (byte)0xFE, (byte)0x73, (byte)0xFE, (byte)0x58, (byte)0xFE, (byte)0x74, (byte)0xFE, (byte)0x74, (byte)0xFE, (byte)0x60, (byte)0xFE, (byte)0x61, (byte)0xFE, (byte)0x7F, (byte)0xFE, (byte)0x97, (byte)0xFE, (byte)0x89, (byte)0xFE, (byte)0x98, (byte)0xFE, (byte)0x8E, (byte)0xFE, (byte)0x61, (byte)0xFE, (byte)0xA3, (byte)0xFE, (byte)0xAD, (byte)0xFE, (byte)0xAF, (byte)0xFE, (byte)0x93, (byte)0xFE, (byte)0x8A, (byte)0xFE, (byte)0x89, (byte)0xFE, (byte)0x70, (byte)0xFE, (byte)0x86, (byte)0xFE, (byte)0x8E, (byte)0xFE
            };

            Assert.True(ExpectedContenBytes.SequenceEqual(createdImageStreamBytes), "Imagestreambytes are not equal to expected byte array");
        }
    }
}
