using System.Runtime.InteropServices;

namespace _360API.NET {
		/// <summary>
		/// Holds all parameters of image processing.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size=76)]
		public struct ImageProcessorParamsBase {
				/// <summary>
				/// Width of the input image of an image processor in pixels.
				/// </summary>
				[FieldOffset(0)]
				public int InputImageWidth;

				/// <summary>
				/// Height of the input image of an image processor in pixels.
				/// </summary>
				[FieldOffset(4)]
				public int InputImageHeight;

				/// <summary>
				/// Stride of the input image of an image processor in bytes.
				/// </summary>
				[FieldOffset(8)]
				public int InputImageStride;

				/// <summary>
				/// Number of bits per pixel of the input image of an image processor. Bytes per pixel equals InputImageBitsPerPixel / 8.
				/// </summary>
				[FieldOffset(12)]
				public int InputImageBitsPerPixel;

				/// <summary>
				/// Horizontal center of the image circle of the input image of an image processor.
				/// </summary>
				[FieldOffset(16)]
				public int InputImageCenterX;

				/// <summary>
				/// Vertical center of the image circle of the input image of an image processor.
				/// </summary>
				[FieldOffset(20)]
				public int InputImageCenterY;

				/// <summary>
				/// Image circle radius of the input image of an image processor.
				/// </summary>
				[FieldOffset(24)]
				public int InputImageRadius;

				/// <summary>
				/// Indictates whether the input image buffer is dynamically allocated and owned by an image processor.
				/// </summary>
				[FieldOffset(28)]
				public bool InputImageOwnData;

				/// <summary>
				/// Width of the output image of an image processor in pixels.
				/// </summary>
				[FieldOffset(32)]
				public int OutputImageWidth;

				/// <summary>
				/// Height of the output image of an image processor in pixels.
				/// </summary>
				[FieldOffset(36)]
				public int OutputImageHeight;

				/// <summary>
				/// Stride of the output image of an image processor in bytes.
				/// </summary>
				[FieldOffset(40)]
				public int OutputImageStride;

				/// <summary>
				/// Indictates whether the output image buffer is dynamically allocated and owned by an image processor.
				/// </summary>
				[FieldOffset(44)]
				[MarshalAs(UnmanagedType.U1)]
				public bool OutputImageOwnData;

				/// <summary>
				/// Indicates whether a cached mapping table is used for the output image of an image processor.
				/// </summary>
				[FieldOffset(45)]
				[MarshalAs(UnmanagedType.U1)]
				public bool UseOutputImageMapCache;

				/// <summary>
				/// Precision mode of the output image of an image processor.
				/// </summary>
				[FieldOffset(48)]
				public ImageProcessorPrecisionMode OutputImagePrecisionMode;

				/// <summary>
				/// Indicates whether image invert is required for the output image of an image processor.
				/// </summary>
				[FieldOffset(52)]
				public bool OutputImageInvert;

				/// <summary>
				/// Width of the output panorama image of an image processor in pixels.
				/// </summary>
				[FieldOffset(56)]
				public int OutputPanoramaImageWidth;

				/// <summary>
				/// Height of the output panorama image of an image processor in pixels.
				/// </summary>
				[FieldOffset(60)]
				public int OutputPanoramaImageHeight;

				/// <summary>
				/// Stride of the output panorama image of an image processor in bytes.
				/// </summary>
				[FieldOffset(64)]
				public int OutputPanoramaImageStride;

				/// <summary>
				/// Indictates whether the output panorama image buffer is dynamically allocated and owned by an image processor.
				/// </summary>
				[FieldOffset(68)]
				[MarshalAs(UnmanagedType.U1)]
				public bool OutputPanoramaImageOwnData;

				/// <summary>
				/// Indicates whether a cached mapping table is used for the output panorama image of an image processor.
				/// </summary>
				[FieldOffset(69)]
				[MarshalAs(UnmanagedType.U1)]
				public bool UseOutputPanoramaImageMapCache;

				/// <summary>
				/// Precision mode of the output panorama image of an image processor.
				/// </summary>
				[FieldOffset(72)]
				public ImageProcessorPrecisionMode OutputPanoramaImagePrecisionMode;

				/// <summary>
				/// Indicates whether image invert is required for the output panorama image of an image processor.
				/// </summary>
				[FieldOffset(76)]
				public bool OutputPanoramaImageInvert;
		}

		/// <summary>
		/// Precision mode of the output image of an image processor. Defines the size of internal mapping table.
		/// </summary>
		public enum ImageProcessorPrecisionMode {
				/// <summary>
				/// Mapping table is disabled. Images are processed manually with a minimum memory usage.
				/// </summary>
				PrecisionModeOff,
				/// <summary>
				/// Enables mapping table of the same size as the output image. Highest image quality, highest memory usage.
				/// </summary>
				PrecisionModeOn,
				/// <summary>
				/// Enables a mapping table, the size of which is set automatically and varies depending on current output image pan, tilt and zoom values.
				/// </summary>
				PrecisionModeAuto
		}
}
