/*
 * Reads one native cmNP result by taking int fields at fixed byte offsets. The class owns three
 * buffers: the result record and engine name, both freed with FreeNative, and a wide-text copy,
 * freed with free.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using gallera;

namespace cm
{
	public partial class cmAnpr : gxHandle, IDisposable
	{
		private unsafe cmNP* panprresult;

		private unsafe char* patxt2wtxt;

		private unsafe char* postprocengine;

		private void ReleaseManaged()
		{
			_Dispose();
		}

		private void ReleaseUnmanaged()
		{
			_Dispose();
		}

		/// <summary>
		/// Each pointer is freed once and then nulled, so a second call through ReleaseManaged or
		/// ReleaseUnmanaged does nothing more.
		/// </summary>
		private unsafe void _Dispose()
		{
			cmNP* ptr = panprresult;
			if (ptr != null)
			{
				Module1.FreeNative((void*)ptr);
				panprresult = default(cmNP*);
			}
			char* ptr2 = postprocengine;
			if (ptr2 != null)
			{
				Module1.FreeNative((void*)ptr2);
				postprocengine = default(char*);
			}
			char* ptr3 = patxt2wtxt;
			if (ptr3 != null)
			{
				Module1.free((void*)ptr3);
				patxt2wtxt = default(char*);
			}
		}

		public unsafe string GetPPEngine()
		{
			char* ptr = postprocengine;
			if (ptr == null)
			{
				return null;
			}
			IntPtr intPtr = new IntPtr((void*)ptr);
			return Marshal.PtrToStringUni(intPtr);
		}

		public unsafe string GetText()
		{
			cmNP* ptr = panprresult;
			// The int at offset 72 is used as the address of a null-terminated UTF-16 string, and
			// zero means there is no text.
			if (ptr != null && *(int*)((nint)ptr + 72) != 0)
			{
				IntPtr intPtr = new IntPtr(*(int*)((nint)ptr + 72));
				return Marshal.PtrToStringUni(intPtr);
			}
			return null;
		}

		public unsafe string GetTextA()
		{
			cmNP* ptr = panprresult;
			// Offset 68 only gates the result. The text returned is the wide copy in patxt2wtxt,
			// so the result is null if either is absent.
			if (ptr != null && *(int*)((nint)ptr + 68) != 0)
			{
				char* ptr2 = patxt2wtxt;
				if (ptr2 != null)
				{
					IntPtr intPtr = new IntPtr((void*)ptr2);
					return Marshal.PtrToStringUni(intPtr);
				}
			}
			return null;
		}

		/// <summary>
		/// Each numeric getter returns -1 when _NoResultCheck fails, and otherwise the int at its
		/// own offset, which is 36 here.
		/// </summary>
		public unsafe int GetBkColor()
		{
			if (!_NoResultCheck())
			{
				return -1;
			}
			return *(int*)((nint)panprresult + 36);
		}

		public unsafe int GetColor()
		{
			if (!_NoResultCheck())
			{
				return -1;
			}
			return *(int*)((nint)panprresult + 40);
		}

		public unsafe int GetConfidence()
		{
			if (!_NoResultCheck())
			{
				return -1;
			}
			return *(int*)((nint)panprresult + 48);
		}

		/// <summary>
		/// The new modifier hides object.GetType, so this int comes back only through a
		/// cmAnpr-typed reference. Called through an object reference, GetType still returns a
		/// System.Type.
		/// </summary>
		public new unsafe int GetType()
		{
			if (!_NoResultCheck())
			{
				return -1;
			}
			return *(int*)((nint)panprresult + 44);
		}

		public unsafe int GetNTips()
		{
			if (!_NoResultCheck())
			{
				return -1;
			}
			return *(int*)((nint)panprresult + 52);
		}

		public unsafe int GetNCharacters()
		{
			if (!_NoResultCheck())
			{
				return -1;
			}
			return *(int*)((nint)panprresult + 60);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finally still runs after the return, so base.Dispose(true) always follows
				// ReleaseManaged.
				try
				{
					ReleaseManaged();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			try
			{
				ReleaseUnmanaged();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}
}
