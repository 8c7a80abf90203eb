using System;
namespace gallera {
	/// <summary>
	/// Plain value type with no behaviour; copies are independent, so changing a field on a copy
	/// leaves the stored details unchanged.
	/// </summary>
	public struct gxZipFileDetInfo
	{
		public int version;
		public int version_needed;
		public int flag;
		public int method;
		/// <summary>
		/// Unsigned so a checksum with the top bit set keeps its value.
		/// </summary>
		public UInt32 crc;
		public int compressed_size;
		public int uncompressed_size;
		public int size_filename;
		public int size_file_extra;
		public int size_file_comment;
		public int disk_num_start;
	}
	
	/// <summary>
	/// Time fields follow C struct tm ranges; dosdate holds the packed form.
	/// </summary>
	public struct gxZipFileInfo
	{
		public int tm_sec;            /* seconds after the minute - [0,59] */
		public int tm_min;            /* minutes after the hour - [0,59] */
		public int tm_hour;           /* hours since midnight - [0,23] */
		public int tm_mday;           /* day of the month - [1,31] */
		public int tm_mon;            /* months since January - [0,11] */
		public int tm_year;           /* years - [1980..2044] */
		public int dosdate;
		public int internal_fa;      /* internal file attributes */
		public int external_fa;      /* external file attributes */
	}
}
