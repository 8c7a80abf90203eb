/*
 * Hides moving regions of an RGB frame at 3 bytes per pixel. The frame is shrunk to 160 pixels
 * wide, keeping its aspect ratio, and subclasses supply ImageReference, a sensibility and a
 * granularity. CreateBlurMask compares the small image with the reference, erodes the difference
 * mask and scales it back up to full frame size. ApplyMask then either scrambles the masked pixels
 * through Scrambler or, for black-and-white masks, fills them with random gray. ImageReference
 * must be set before CreateBlurMask is called.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
	public abstract class PrivacyMotionScrambling
	{
		private readonly int _smallWidth = 160;
		private int _smallHeightInternal = 0;
		private byte[] _blurMask;
		protected MediaFrame Frame;
		protected byte[] ImageSmall;
		protected byte[] ImageReference;
		protected readonly Scrambler Scrambler;

		public abstract void ApplyPrivacyMasking(ref MediaFrame frame);
		protected abstract int GetSensibility();
		protected abstract int GetGranularity();

		/// <summary>
		/// Computed on first use from the frame's aspect ratio and then cached; for example,
		/// 1920x1080 gives 160 × 0.5625 = 90. A result of 0 is recomputed on every access.
		/// </summary>
		protected int SmallHeight
		{
			get
			{
				if (_smallHeightInternal == 0)
				{
					float ratio = (float)Frame.Height / (float)Frame.Width;
					_smallHeightInternal = (int)(_smallWidth * ratio);
				}

				return _smallHeightInternal;
			}
		}

		protected PrivacyMotionScrambling(ref MediaFrame frame)
		{
			// Frame must be set first, because DownsizeImageArray and SmallHeight both read its
			// size.
			Frame = frame;
			ImageSmall = DownsizeImageArray(Frame.DataArray);
			_blurMask = new byte[frame.Width * frame.Height * 3];
			Scrambler = new Scrambler(true);
		}

		protected void CreateBlurMask()
		{
			var mask = ImageProcessing.GetDifferenceMask(ImageSmall, ImageReference, GetSensibility());
			mask = ImageProcessing.Errosion(mask, _smallWidth, SmallHeight);
			_blurMask = ImageProcessing.ResizeByteArray(mask, _smallWidth, SmallHeight, Frame.Width, Frame.Height, 3);
		}

		protected void ApplyMask()
		{
			if (Frame.PrivacyMask.PrivacyBW)
			{
				ApplyMaskBlackWhite();
				return;
			}

			unsafe
			{
				fixed (byte* p = Frame.DataArray)
				{
					Scrambler.ScrambleMask(_blurMask, p, Frame.DataLength, Frame.Width, Frame.Height, GetGranularity());
				}
			}
		}

		protected void ApplyMaskBlackWhite()
		{
			Pseudoerosion();
			var rng = new Random(DateTime.Now.Millisecond);

			for (var i = 0; i < _blurMask.Length; i += 3)
			{
				if (_blurMask[i] > 0)
				{
					// Next(255) yields 0 to 254, and the same value is written to all three
					// channels, so every masked pixel becomes gray noise.
					var randomColor = rng.Next(255);
					Frame.DataArray[i] = (byte)randomColor;
					Frame.DataArray[i + 1] = (byte)randomColor;
					Frame.DataArray[i + 2] = (byte)randomColor;
				}
			}
		}

		/// <summary>
		/// The first pass adds each pixel's mask byte into the byte at its Scrambler.Quantize
		/// index, clamped to the last byte. That sum wraps at 256 because the values are bytes. The
		/// second pass marks a pixel with 3 when its cell's sum exceeds 2 and clears all three
		/// bytes otherwise.
		/// </summary>
		private void Pseudoerosion()
		{
			for (var j = 0; j < Frame.Height; j++)
			{
				for (var i = 0; i < Frame.Width; i++)
				{
					var index = Scrambler.Quantize(i, j, new System.Drawing.Size(Frame.Width, Frame.Height), GetGranularity());
					var lengthMinIndex = _blurMask.Length - 1;
					var min = Math.Min(index, lengthMinIndex);
					_blurMask[min] += _blurMask[j * Frame.Width * 3 + i * 3];
				}
			}

			for (var j = 0; j < Frame.Height; j++)
			{
				for (var i = 0; i < Frame.Width; i++)
				{
					var index = Math.Min(_blurMask.Length - 1, Scrambler.Quantize(i, j, new System.Drawing.Size(Frame.Width, Frame.Height), GetGranularity()));

					if (_blurMask[index] > 2)
					{
						_blurMask[j * Frame.Width * 3 + i * 3] = 3;
					}
					else
					{
						_blurMask[j * Frame.Width * 3 + i * 3] = 0;
						_blurMask[j * Frame.Width * 3 + i * 3 + 1] = 0;
						_blurMask[j * Frame.Width * 3 + i * 3 + 2] = 0;
					}
				}
			}
		}

		protected byte[] DownsizeImageArray(byte[] image)
		{
			return ImageProcessing.ResizeByteArray(image, Frame.Width, Frame.Height, _smallWidth, SmallHeight, 3);
		}

		/// <summary>
		/// The instance is reusable only for frames of the same size and an equal privacy mask,
		/// because SmallHeight and the mask size are fixed by the first frame.
		/// </summary>
		public bool IsUpToDate(ref MediaFrame frame)
		{
			if (Frame.Width != frame.Width || Frame.Height != frame.Height)
			{
				return false;
			}
			return Frame.PrivacyMask.Equals(frame.PrivacyMask);
		}
	}
}
