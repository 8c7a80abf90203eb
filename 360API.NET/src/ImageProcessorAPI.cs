using System;
using System.Runtime.InteropServices;

namespace _360API.NET {
		/// <summary>
		/// Callback method prototype for image processing.
		/// </summary>
		/// <param name="sender">Pointer to the image processor instance.</param>
		/// <param name="image">Contains information about the processed image.</param>
		/// <param name="isPanorama">Indicates the type of the processed image: omnidirectional or panorama.</param>
		/// <param name="param">Optional parameter used internally.</param>
		internal delegate void ImageCallback(IntPtr sender, ref ImageDataBase image, bool isPanorama, IntPtr param);

		/// <summary>
		/// Event handler prototype for processed image frames.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Contains information about the processed image frame.</param>
		public delegate void ImageEventHandler(object sender, ImageEventArgs e);
		
		// Declarations of functions exported by '360API' library
		internal static class ImageProcessorAPI {
				/// <summary>
				/// Instantiates a new image processor and returns a pointer to it.
				/// </summary>
				/// <returns>Pointer to a new image processor instance.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_Create")]
				public static extern IntPtr Create();

				/// <summary>
				/// Destroys a specified image processor destroying all used resources automatically.
				/// </summary>
				/// <param name="proc">Pointer to an image processor to destroy.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_Destroy")]
				public static extern void Destroy(IntPtr proc);

				/// <summary>
				/// Returns a pointer to the internal data structure which holds all image processing parameters.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Pointer to the internal image processor parameters data structure.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetParameters")]
				public static extern IntPtr GetParameters(IntPtr proc);
		
				/// <summary>
				/// Sets current parameters of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="parameters">Buffer containing new parameters to set.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetParameters")]
				public static extern void SetParameters(IntPtr proc, ref ImageProcessorParamsBase parameters);

				/// <summary>
				/// Returns horizontal pan angle of view of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Pan angle of view in degrees.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetPan")]
				public static extern double GetPan(IntPtr proc);

				/// <summary>
				/// Returns vertical tilt angle of view of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Tilt angle of view in degrees.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetTilt")]
				public static extern double GetTilt(IntPtr proc);

				/// <summary>
				/// Returns level of zoom of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Zoom level.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetZoom")]
				public static extern double GetZoom(IntPtr proc);

				/// <summary>
				/// Returns horizontal pan angle of view, vertical tilt angle of view and level of zoom of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="pan">Pan angle of view.</param>
				/// <param name="tilt">Tilt angle of view.</param>
				/// <param name="zoom">Zoom level.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetPanTiltZoom")]
				public static extern void GetPanTiltZoom(IntPtr proc, out double pan, out double tilt, out double zoom);

				/// <summary>
				/// Sets horizontal pan angle of view of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="pan">Pan angle of view in degrees.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetPan")]
				public static extern void SetPan(IntPtr proc, double pan);

				/// <summary>
				/// Sets vertical tilt angle of view of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="tilt">Tilt angle of view in degrees.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetTilt")]
				public static extern void SetTilt(IntPtr proc, double tilt);

				/// <summary>
				/// Sets level of zoom of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="zoom">Zoom level.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetZoom")]
				public static extern void SetZoom(IntPtr proc, double zoom);

				/// <summary>
				/// Sets horizontal pan angle of view and vertical tilt angle of view of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="pan">Pan angle of view in degrees.</param>
				/// <param name="tilt">Tilt angle of view in degrees.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetPanTilt")]
				public static extern void SetPanTilt(IntPtr proc, double pan, double tilt);

				/// <summary>
				/// Sets horizontal pan angle of view, vertical tilt angle of view and level of zoom of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="pan">Pan angle of view in degrees.</param>
				/// <param name="tilt">Tilt angle of view in degrees.</param>
				/// <param name="zoom">Zoom level.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetPanTiltZoom")]
				public static extern void SetPanTiltZoom(IntPtr proc, double pan, double tilt, double zoom);

				/// <summary>
				/// Copies a specified input image to the internal input image buffer of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="image">Contains information about an input image and reference to a source image data.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_InputImage")]
				public static extern void InputImage(IntPtr proc, ref ImageDataBase image);

				/// <summary>
				/// Returns information about an processed omnidirectional image.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="retImage">Contains information about a processed image.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_OutputImage")]
				public static extern void OutputImage(IntPtr proc, ref ImageDataBase retImage);

				/// <summary>
				/// Returns information about a processed panorama image.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="retImage">Contains information about a processed image.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_OutputPanoramaImage")]
				public static extern void OutputPanoramaImage(IntPtr proc, ref ImageDataBase retImage);

				/// <summary>
				/// Returns a pointer to the internal input image buffer of an image processor.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Pointer to the internal input image buffer.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetInputImageDirect")]
				public static extern IntPtr GetInputImageDirect(IntPtr proc);

				/// <summary>
				/// Returns a pointer to the internal processed omnidirectional image buffer.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Pointer to the internal processed omnidirectional image buffer.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetOutputImageDirect")]
				public static extern IntPtr GetOutputImageDirect(IntPtr proc);

				/// <summary>
				/// Returns a pointer to the internal processed panorama image buffer.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <returns>Pointer to the internal processed panorama image buffer.</returns>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_GetOutputPanoramaImageDirect")]
				public static extern IntPtr GetOutputPanoramaImageDirect(IntPtr proc);

				/// <summary>
				/// Sets a specified callback method to trigger after image processing, passing information about the processed image.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				/// <param name="callback">Callback method to trigger.</param>
				/// <param name="param">Optional parameter used internally.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_SetOutputImageCallback")]
				public static extern void SetOutputImageCallback(IntPtr proc, ImageCallback callback, IntPtr param);
				
				/// <summary>
				/// Notifies an image processor about processing of the next output image frame.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_NotifyProcessImage")]
				public static extern void NotifyProcessImage(IntPtr proc);

				/// <summary>
				/// Processes an image in the image processor and outputs it to the internal or external image buffer.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_ProcessImage")]
				public static extern void ProcessImage(IntPtr proc);
				
				/// <summary>
				/// Notifies an image processor about processing of the next output panorama frame.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_NotifyProcessPanoramaImage")]
				public static extern void NotifyProcessPanoramaImage(IntPtr proc);

				/// <summary>
				/// Processes an image in the image processor and outputs a panorama image to the internal or external image buffer.
				/// </summary>
				/// <param name="proc">Pointer to an image processor.</param>
				[DllImport("360API.dll", EntryPoint = "ImageProcessor_ProcessPanoramaImage")]
				public static extern void ProcessPanoramaImage(IntPtr proc);
		}
}
