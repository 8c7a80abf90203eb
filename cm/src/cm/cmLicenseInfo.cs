/*
 * Holds one license record as plain fields behind paired getters and setters: an ID, type and
 * description, plus a device serial, type and type name. It owns no native resources.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace cm
{
	public class cmLicenseInfo : IDisposable
	{
		private uint licID;

		private int lictype;

		private string licdesc;

		private uint devserial;

		private int devtype;

		private string devtypestr;

		/// <summary>
		/// Copies all six fields, and the string fields share the source's references.
		/// </summary>
		public cmLicenseInfo(cmLicenseInfo src)
		{
			lictype = src.lictype;
			licID = src.licID;
			licdesc = src.licdesc;
			devserial = src.devserial;
			devtype = src.devtype;
			devtypestr = src.devtypestr;
		}

		/// <summary>
		/// licdesc is not set here, so it stays null until SetLicDesc is called.
		/// </summary>
		public cmLicenseInfo()
		{
			lictype = 0;
			licID = 0u;
			devserial = 0u;
			devtype = 0;
			devtypestr = null;
		}

		private void ReleaseManaged()
		{
			devtypestr = null;
		}

		private void ReleaseUnmanaged()
		{
			devtypestr = null;
		}

		private void _Dispose()
		{
			devtypestr = null;
		}

		public void SetDevTypeStr(string _devtypestr)
		{
			devtypestr = _devtypestr;
		}

		public string GetDevTypeStr()
		{
			return devtypestr;
		}

		public void SetLicDesc(string _licdesc)
		{
			licdesc = _licdesc;
		}

		public string GetLicDesc()
		{
			return licdesc;
		}

		public void SetLicType(int _lictype)
		{
			lictype = _lictype;
		}

		public int GetLicType()
		{
			return lictype;
		}

		public void SetLicID(uint _licID)
		{
			licID = _licID;
		}

		public uint GetLicID()
		{
			return licID;
		}

		public void SetDevSerial(uint _devserial)
		{
			devserial = _devserial;
		}

		public uint GetDevSerial()
		{
			return devserial;
		}

		public void SetDevType(int _devtype)
		{
			devtype = _devtype;
		}

		public int GetDevType()
		{
			return devtype;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				devtypestr = null;
				return;
			}
			devtypestr = null;
		}

		public void Dispose()
		{
			// SuppressFinalize stops the runtime from finalizing this object after it has been
			// disposed explicitly.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
