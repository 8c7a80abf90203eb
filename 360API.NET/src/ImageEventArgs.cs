using System;

namespace _360API.NET {
		/// <summary>
		/// Contains information about a processed image frame for event handling.
		/// </summary>
		/// <seealso cref="ImageDataBase"/>
		public class ImageEventArgs : EventArgs {
				/// <summary>
				/// Contains information about the processed image frame.
				/// </summary>
				public ImageDataBase Image { get; set; }
				
				/// <summary>
				/// Indicates the type of the processed image frame: omnidirectional or panorama.
				/// </summary>
				public bool IsPanorama { get; set; }
		}
}
