/*
 * Wraps native imaging, variant, transform and handle objects in managed classes and defines the
 * enums used as their flags and format codes. Most native calls go through Module1: a zero result
 * becomes a gxException, whose message comes from gxSystem.GetErrorString when the exception is
 * created, and any other result becomes true. Wrapper classes hold raw native pointers or a uint
 * handle, and their getters and setters pass these values through as IntPtr or uint without
 * freeing or copying the native data. Disposal always calls Dispose(bool) and then suppresses
 * finalization, and derived classes run their own cleanup before the base cleanup.
 */
namespace gallera
{
    using System;

    /// <summary>
    /// Plain holder for a device's type string, name, serial number and priority, set and read
    /// through paired Set/Get methods.
    /// </summary>
    public class gxDeviceInfo : IDisposable
    {
        private string type;
        private string devname;
        private uint serial;
        private int priority;
        /// <summary>
        /// Copies all four fields from src, sharing its string references, which is harmless
        /// because strings are immutable; a null src throws NullReferenceException.
        /// </summary>
        public gxDeviceInfo(gxDeviceInfo src)
        {
            this.type = src.type;
            this.devname = src.devname;
            this.serial = src.serial;
            this.priority = src.priority;
        }

        public gxDeviceInfo()
        {
            this.type = null;
            this.devname = null;
            this.serial = 0;
            this.priority = 0;
        }

        /// <summary>
        /// This and the next two helpers only null the two strings; serial and priority keep their
        /// values.
        /// </summary>
        private void ReleaseManaged()
        {
            this.type = null;
            this.devname = null;
        }

        private void ReleaseUnmanaged()
        {
            this.type = null;
            this.devname = null;
        }

        private void _Dispose()
        {
            this.type = null;
            this.devname = null;
        }

        public void SetSerial(uint _serial)
        {
            this.serial = _serial;
        }

        public void SetPriority(int _priority)
        {
            this.priority = _priority;
        }

        public uint GetSerial()
        {
            return this.serial;
        }

        public int GetPriority()
        {
            return this.priority;
        }

        public void SetType(string _type)
        {
            this.type = _type;
        }

        public void SetName(string _devname)
        {
            this.devname = _devname;
        }

        /// <summary>
        /// Hides object.GetType with a string result, so a call made through a variable typed as
        /// object still returns the System.Type of the instance.
        /// </summary>
        public string GetType()
        {
            return this.type;
        }

        public string GetName()
        {
            return this.devname;
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool h)
        {
            // Both branches clear only the string fields, so after Dispose GetType and GetName
            // return null while GetSerial and GetPriority still return their last values.
            if (h)
            {
                this.type = null;
                this.devname = null;
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }
        /// <summary>
        /// Calls Dispose(true) before GC.SuppressFinalize so the object is not finalized after it
        /// has been released explicitly.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public class gxException : ApplicationException
    {
        /// <summary>
        /// Takes its message from gxSystem.GetErrorString at the moment it is constructed, so it
        /// must be created right after the failing call, before anything else changes that error
        /// state.
        /// </summary>
        public gxException() : base(gxSystem.GetErrorString())
        {
        }
    }

    public class gxSystem
    {
        // Methods
        public static bool ClearError()
        {
            // A nonzero result from Module1.iq maps to true and zero maps to false; this method
            // never throws.
            int result;
            if (Module1.iq() == 0)
                result = 0;
            else
                result = 1;
            return result == 1;
        }

        public static int GetErrorCode()
        {
            // Passes the Module1.io result through unchanged.
            return Module1.io();
        }

        public static bool PushError()
        {
            // Returns true or throws: a zero result from Module1.it raises gxException, so callers
            // never see false.
            bool ok;
            if (Module1.it() == 0)
                ok = false;
            else
                ok = true;
            if (!ok)
            {
                throw new gxException();
            }
            return true;
        }

        public static bool PopError()
        {
            // Same pattern as PushError but with Module1.iu: zero throws and anything else returns
            // true.
            bool ok;
            if (Module1.iu() == 0)
                ok = false;
            else
                ok = true;
            if (!ok)
            {
                throw new gxException();
            }
            return true;
        }

    }
    public partial class gxHandle : IDisposable
    {
        // Fields
        protected uint _handle;

        // Methods
        public uint _get_handle()
        {
            // The uint value 0 marks a handle that is not set; IsValid relies on this.
            return this._handle;
        }

        /// <summary>
        /// Only stores the value; nothing is released, so whoever replaces the handle is
        /// responsible for the previous one.
        /// </summary>
        public void _set_handle(uint ptr)
        {
            this._handle = ptr;
        }


        public gxHandle()
        {
            this._handle = 0;
        }

        /// <summary>
        /// Returns true exactly when _handle is nonzero, for example false right after construction
        /// and true after _set_handle(5).
        /// </summary>
        public bool IsValid()
        {
            if (this == null)
            {
                return false;
            }
            int result;
            if (_handle == 0)
                result = 0;
            else
                result = 1;
            return result == 1;
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool h)
        {
            // The explicit-dispose path and the other path call different members, mu and mv, so
            // changes to either branch must keep the two apart.
            if (h)
            {
                this.mu();
            }
            else
            {
                this.mv();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public class gxPropertyFile : gxProperty
    {
        // Methods
        private bool Flush()
        {
            // Returns false without doing anything else.
            return false;
        }

        /// <summary>
        /// Passes the fixed string "gxpropfile" to the gxProperty base constructor.
        /// </summary>
        public gxPropertyFile() : base("gxpropfile")
        {

        }
    }
    public partial class gxVariant : IDisposable
    {
        // Fields
        internal unsafe GX_VARIANT* _variant;
        /// <summary>
        /// A wrapper built this way holds a null pointer until _set_variant is called.
        /// </summary>
        public unsafe gxVariant()
        {
            this._variant = null;
        }
       
        /// <summary>
        /// Runs the same Module1.jn call that Ref uses before storing the pointer, so if it returns
        /// zero the constructor throws and no wrapper is created.
        /// </summary>
        internal unsafe gxVariant(GX_VARIANT* source)
        {
            if (Module1.jn(source) == 0)
                throw new gxException();
            _variant = source;
        }

        // Methods
        public unsafe IntPtr _get_variant()
        {
            // A null _variant becomes IntPtr.Zero.
            return new System.IntPtr((void*)this._variant);
        }
        public unsafe void _set_variant(IntPtr ptr)
        {
            // Stores the cast pointer as is, without calling Ref, so passing a pointer here is not
            // the same as using the pointer constructor.
            this._variant = (GX_VARIANT*)(void*)ptr;
        }

        /// <summary>
        /// Returns true or throws when Module1.jn returns zero.
        /// </summary>
        public unsafe bool Ref()
        {
            if (Module1.jn(this._variant) == 0)
                throw new gxException();
            return true;
        }


        /// <summary>
        /// Uses Module1.jo, with the same rule: zero throws a gxException and anything else returns
        /// true.
        /// </summary>
        public unsafe bool Unref()
        {
            if (Module1.jo(this._variant) == 0)
                throw new gxException();
            return true;
        }

        public unsafe bool AddItem(int flags, int id, int ix, gxVariant item)
        {
            // item is dereferenced directly to get its native pointer, so a null item throws
            // NullReferenceException before any native call.
            if (Module1.jx(this._variant, flags, id, ix, item._variant) == 0)
                throw new gxException();
            return true;
        }

        public unsafe bool RemoveItem(int flags, int id, int ix)
        {
            // flags, id and ix go straight to Module1.jy; a zero result throws.
            if (Module1.jy(this._variant, flags, id, ix) == 0)
                throw new gxException();
            return true;
        }

        public unsafe bool AddChild(int flags, int id, int ix, gxVariant item)
        {
            // As in AddItem, item must not be null because its _variant field is read directly.
            if (Module1.kc(this._variant, flags, id, ix, item._variant) == 0)
                throw new gxException();
            return true;
        }

        public unsafe bool RemoveChild(int flags, int id, int ix)
        {
            // Calls Module1.jy with the same arguments RemoveItem passes.
            if (Module1.jy(this._variant, flags, id, ix) == 0)
                throw new gxException();
            return true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class gxImageData : IDisposable
    {
        // Fields
        private unsafe _gxIMAGE* _image;
        /// <summary>
        /// Returns the stored pointer as an IntPtr; a null image gives IntPtr.Zero.
        /// </summary>
        public unsafe IntPtr _get_image()
        {
            return new System.IntPtr((void*)this._image);
        }
        /// <summary>
        /// Only stores the pointer, so the caller decides who owns the image it points to.
        /// </summary>
        public unsafe void _set_image(IntPtr ptr)
        {
            this._image = (_gxIMAGE*)(void*)ptr;
        }

        // Methods
        public unsafe gxImageData()
        {
            this._image = null;
        }

        /// <summary>
        /// Copies the native pixel buffer into a new managed array of image_length bytes, so
        /// changes to the array do not reach the native image. If data_ptr is null or image_length
        /// is zero or negative, it returns null instead of an empty array. For example, an
        /// image_length of 307200 gives a 307200-byte array.
        /// </summary>
        public unsafe byte[] GetPixels()
        {
            _gxIMAGE* image = this._image;
            int length = image[0].image_length;
            void* data = (void*)image[0].data_ptr;
            byte[] pixels = null;
            if ((data != null) && (length > 0))
            {
                // Marshal.Copy copies exactly length bytes from data, so image_length must not be
                // larger than the native buffer.
                pixels = new byte[length];
                System.IntPtr source = new System.IntPtr(data);
                System.Runtime.InteropServices.Marshal.Copy(source, pixels, 0, length);
            }
            return pixels;
        }
        public void Dispose()
        {
            // Dispose(bool) for this class is declared elsewhere in the partial class; this method
            // calls it with true and then suppresses finalization.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class gxImage : gxImageHandler, IDisposable
    {
        // Fields
        private unsafe _gxIMAGE* _image;

        /// <summary>
        /// Returns the native image pointer as an IntPtr, or IntPtr.Zero when none is set.
        /// </summary>
        public unsafe IntPtr _get_image()
        {
            return new System.IntPtr((void*)this._image);
        }
        /// <summary>
        /// The private overload takes a typed pointer and the public one takes an IntPtr; both only
        /// store the value.
        /// </summary>
        private unsafe void _set_image(_gxIMAGE* ptr)
        {
            this._image = ptr;
        }
        public unsafe void _set_image(IntPtr ptr)
        {
            this._image = (_gxIMAGE*)(void*)ptr;
        }
        // Methods
        public unsafe byte[] GetPixels()
        {
            // Same copying rules as gxImageData.GetPixels: null when there is no data or the
            // length is not positive, otherwise a new managed copy.
            _gxIMAGE* image = this._image;
            int length = image[0].image_length;
            void* data = (void*)image[0].data_ptr;
            byte[] pixels = null;
            if ((data != null) && (length > 0))
            {
                pixels = new byte[length];
                System.IntPtr source = new System.IntPtr(data);
                System.Runtime.InteropServices.Marshal.Copy(source, pixels, 0, length);
            }
            return pixels;
        }
        /// <summary>
        /// Both release helpers call _Dispose, so the managed and unmanaged paths do the same work
        /// for this class.
        /// </summary>
        void ReleaseManaged()
        {
            this._Dispose();
        }
        void ReleaseUnmanaged()
        {
            this._Dispose();
        }
        public bool Zoom(gxImage src, int xsize, int ysize, int sline)
        {
            // Forwards to the eight-argument Zoom overload, with 0 for each of the last four
            // arguments.
            return this.Zoom(src, xsize, ysize, sline, 0, 0, 0, 0);
        }

        public bool Zoom(gxImageData src, int xsize, int ysize, int sline)
        {
            // Returns false without touching src.
            return false;
        }

        public unsafe bool LoadFromMem(byte[] buffer, int pixelformat, gxVariant properties, gxVariant comments)
        {
            // Copies the managed buffer into unmanaged memory from AllocHGlobal, because
            // Module1.kz takes a native pointer. A null buffer throws NullReferenceException here,
            // before anything is allocated.
            System.IntPtr nativeBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffer.Length);
            if (nativeBuffer.ToPointer() != null) System.Runtime.InteropServices.Marshal.Copy(buffer, 0, nativeBuffer, buffer.Length);
            int length = buffer.Length;
            var imageHandle = new System.IntPtr((void*)this._image);
            void* imagePtr = imageHandle.ToPointer();
            GX_VARIANT* commentsPtr;
            GX_VARIANT* propertiesPtr;
            // A null properties or comments wrapper is passed as a null pointer, so both are
            // optional.
            if (comments != null) commentsPtr = comments._variant;
            else commentsPtr = null;
            if (properties != null) propertiesPtr = properties._variant;
            else propertiesPtr = null;
            int result;
            // The whole buffer is passed: for a 1024-byte array, kz receives the unmanaged copy
            // and a length of 1024, along with pixelformat unchanged.
            if (Module1.kz((gallera._gxIMAGE*)imagePtr, (void*)nativeBuffer, length, pixelformat, propertiesPtr, commentsPtr) == 0) result = 0;
            else result = 1;
            bool ok = result == 1;
            // The unmanaged copy is freed before a failure is raised, so the failed load does not
            // leave that allocation behind.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nativeBuffer);
            if (!ok) throw new gxException();
            return ok;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool h)
        {
            // In both branches, _Dispose runs inside try and the base Dispose in finally, so base
            // cleanup still runs if _Dispose throws; the disposing flag is passed on unchanged.
            if (h)
            {
                try
                {
                    this._Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this._Dispose();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

    }
    public partial class gxTrafoData : IDisposable
    {
        private unsafe _gxTRAFO* _trafo;
        /// <summary>
        /// Returns the transform pointer as an IntPtr; a null pointer gives IntPtr.Zero.
        /// </summary>
        public unsafe IntPtr _get_trafo()
        {
            return new System.IntPtr((void*)this._trafo);
        }

        /// <summary>
        /// Only stores the pointer; no native reference is taken or released.
        /// </summary>
        public unsafe void _set_trafo(IntPtr ptr)
        {
            this._trafo = (_gxTRAFO*)(void*)ptr;
        }

        /// <summary>
        /// Starts with no transform attached until _set_trafo is called.
        /// </summary>
        public unsafe gxTrafoData()
        {
            this._trafo = null;
        }
        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
    public partial class gxTrafo : gxTrafoHandler, IDisposable
    {
        // Fields
        private unsafe _gxTRAFO* _trafo;

        // Methods
        public unsafe IntPtr _get_trafo()
        {
            // The getter and both setters pass the raw pointer through without freeing the
            // previous one.
            return new System.IntPtr((void*)this._trafo);
        }
        private unsafe void _set_trafo(_gxTRAFO* ptr)
        {
            this._trafo = ptr;
        }
        public unsafe void _set_trafo(IntPtr ptr)
        {
            this._trafo = (_gxTRAFO*)(void*)ptr;
        }
        /// <summary>
        /// Both release helpers delegate to _Dispose, like the matching helpers in gxImage.
        /// </summary>
        void ReleaseManaged()
        {
            this._Dispose();
        }
        void ReleaseUnmanaged()
        {
            this._Dispose();
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool h)
        {
            // Same try/finally order as gxImage: this class's _Dispose first, then the base
            // Dispose with the same flag, even if _Dispose throws.
            if (h)
            {
                try
                {
                    this._Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this._Dispose();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
    /// <summary>
    /// Adds no state of its own to gxHandle; its release helpers and _Dispose have empty bodies.
    /// </summary>
    public class gxLog : gxHandle, IDisposable
    {
        void ReleaseManaged()
        {
        }
        void ReleaseUnmanaged()
        {
        }
        private void _Dispose()
        {
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool h)
        {
            // The try blocks are empty, so this override only forwards the flag to
            // gxHandle.Dispose, which picks between mu and mv.
            if (h)
            {
                try { }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try { }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
    /// <summary>
    /// Holds two integer points (x1, y1) and (x2, y2).
    /// </summary>
    public struct gxPG2
    {
        public int x1;
        public int y1;
        public int x2;
        public int y2;
    }

    public struct gxPNT
    {
        public int x;
        public int y;
    }

    public struct gxPNTF
    {
        public float x;
        public float y;
    }

    /// <summary>
    /// Holds a rectangle by its four edge coordinates.
    /// </summary>
    public struct gxRCT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public class gxMotionDetectorResult
    {
        // Fields
        public int min_difference;
        /// <summary>
        /// The constructor sets every field to 0, which matches the default value for int fields.
        /// </summary>
        public int max_difference;
        public int found_x1;
        public int found_y1;
        public int found_x2;
        public int found_y2;

        // Methods
        public gxMotionDetectorResult()
        {
            max_difference = 0;
            min_difference = 0;
            found_y2 = 0;
            found_x2 = 0;
            found_y1 = 0;
            found_x1 = 0;
        }

        /// <summary>
        /// Each getter returns its public field unchanged, so reading the field directly gives the
        /// same value.
        /// </summary>
        public int GetMinDifference()
        {
            return this.min_difference;
        }

        public int GetMaxDifference()
        {
            return this.max_difference;
        }

        public int GetFoundX1()
        {
            return this.found_x1;
        }

        public int GetFoundY1()
        {
            return this.found_y1;
        }

        public int GetFoundX2()
        {
            return this.found_x2;
        }

        public int GetFoundY2()
        {
            return this.found_y2;
        }
    }
    public class gxGZip : gxHandle
    {
        /// <summary>
        /// Hides gxHandle.IsValid instead of overriding it, but gives the same result from the same
        /// _handle field: true exactly when the handle is nonzero.
        /// </summary>
        public bool IsValid()
        {
            bool valid;
            if (this == null)
            {
                valid = false;
            }
            else
            {
                int result;
                if (_handle == 0)
                    result = 0;
                else
                    result = 1;
                valid = result == 1;
            }
            return valid;
        }
    }
    public class gxZip : gxHandle
    {
        // Fields
        private int _file_method;
        private int _file_level;
        /// <summary>
        /// Same check as gxGZip.IsValid: a zero handle is invalid and any other value is valid.
        /// </summary>
        public bool IsValid()
        {
            bool valid;
            if (this == null)
            {
                valid = false;
            }
            else
            {
                int result;
                if (_handle == 0)
                    result = 0;
                else
                    result = 1;
                valid = result == 1;
            }
            return valid;
        }
        /// <summary>
        /// Returns the stored method and level values as they are.
        /// </summary>
        public int GetFileMethod()
        {
            return _file_method;
        }
        public int GetFileLevel()
        {
            return _file_level;
        }



    }

    /// <summary>
    /// The values are single bits (1, 2, 4, 8), so a basic and an advanced setting can be combined
    /// with bitwise OR.
    /// </summary>
    public enum GX_COLORADJUST_FLAGS
    {
        GX_COLORADJUST_CONTRAST_ADVANCED = 8,
        GX_COLORADJUST_CONTRAST_BASIC = 4,
        GX_COLORADJUST_BRIGHTNESS_ADVANCED = 2,
        GX_COLORADJUST_BRIGHTNESS_BASIC = 1
    }

    public enum GX_COMPOSE_FLAGS
    {
        GX_COMPOSE_WEIGHTING = 8,
        GX_COMPOSE_ALPHA = 4,
        GX_COMPOSE_ENLARGE_IMAGE = 2,
        GX_COMPOSE_DONT_ENLARGE_IMAGE = 1
    }

    public enum GX_CREATEZIPMODES
    {
        GX_ZIP_ADDINZIP = 2,
        GX_ZIP_CREATEAFTER = 1,
        GX_ZIP_CREATE = 0
    }

    /// <summary>
    /// The values are single bits; a combination such as TYPE with SERIAL gives 1 | 4 = 5, and
    /// EXCLUSIVE sits apart at bit 8 (256).
    /// </summary>
    public enum GX_DEVICE_FLAGS
    {
        GX_DEVICE_FLAG_EXCLUSIVE = 256,
        GX_DEVICE_FLAG_SERIAL_NOMSK = 8,
        GX_DEVICE_FLAG_SERIAL = 4,
        GX_DEVICE_FLAG_NAME = 2,
        GX_DEVICE_FLAG_TYPE = 1
    }

    public enum GX_ERROR_FLAGS
    {
        /// <summary>
        /// APPMODE 3 equals APPEND 1 plus PREPEND 2, so it can be used as a mask to pick out those
        /// two bits; CLEAR 0 means neither bit is set.
        /// </summary>
        GX_ERR_FLAG_DIRECT = 8192,
        GX_ERR_FLAG_LOCAL = 4096,
        GX_ERR_FLAG_NOARGS = 256,
        GX_ERR_FLAG_APPMODE = 3,
        GX_ERR_FLAG_PREPEND = 2,
        GX_ERR_FLAG_APPEND = 1,
        GX_ERR_FLAG_CLEAR = 0
    }

    public enum GX_IMAGECOMMENTS
    {
        GX_IMGCOMM_INVALIDFORMAT = 17,
        GX_IMGCOMM_JPEG_APP15 = 16,
        GX_IMGCOMM_JPEG_APP14 = 15,
        GX_IMGCOMM_JPEG_APP13 = 14,
        GX_IMGCOMM_JPEG_APP12 = 13,
        GX_IMGCOMM_JPEG_APP11 = 12,
        GX_IMGCOMM_JPEG_APP10 = 11,
        GX_IMGCOMM_JPEG_APP9 = 10,
        GX_IMGCOMM_JPEG_APP8 = 9,
        GX_IMGCOMM_JPEG_APP7 = 8,
        GX_IMGCOMM_JPEG_APP6 = 7,
        GX_IMGCOMM_JPEG_APP5 = 6,
        GX_IMGCOMM_JPEG_APP4 = 5,
        GX_IMGCOMM_JPEG_APP3 = 4,
        GX_IMGCOMM_JPEG_APP2 = 3,
        GX_IMGCOMM_JPEG_APP1 = 2,
        GX_IMGCOMM_JPEG_APP0 = 1,
        GX_IMGCOMM_GENERAL = 0
    }

    public enum GX_IMAGEPROPERTIES1
    {
        /// <summary>
        /// Within each format group the values increase by one, for example the JPEG2K entries run
        /// from 285802496 to 285802520.
        /// </summary>
        GX_IMGPROP_WSQ_BITRATE = 286457856,
        GX_IMGPROP_JPEG2K_NUMGBITS = 285802520,
        GX_IMGPROP_JPEG2K_RESETPROB = 285802519,
        GX_IMGPROP_JPEG2K_PTERM = 285802518,
        GX_IMGPROP_JPEG2K_VCAUSAL = 285802517,
        GX_IMGPROP_JPEG2K_SEGSYM = 285802516,
        GX_IMGPROP_JPEG2K_TERMALL = 285802515,
        GX_IMGPROP_JPEG2K_LAZY = 285802514,
        GX_IMGPROP_JPEG2K_EPH = 285802513,
        GX_IMGPROP_JPEG2K_SOP = 285802512,
        GX_IMGPROP_JPEG2K_NUMRLVLS = 285802511,
        GX_IMGPROP_JPEG2K_NOMCT = 285802510,
        GX_IMGPROP_JPEG2K_PRG = 285802509,
        GX_IMGPROP_JPEG2K_ILYRRATES = 285802508,
        GX_IMGPROP_JPEG2K_RATE = 285802507,
        GX_IMGPROP_JPEG2K_MODE = 285802506,
        GX_IMGPROP_JPEG2K_CBLKHEIGHT = 285802505,
        GX_IMGPROP_JPEG2K_CBLKWIDTH = 285802504,
        GX_IMGPROP_JPEG2K_PRCHEIGHT = 285802503,
        GX_IMGPROP_JPEG2K_PRCWIDTH = 285802502,
        GX_IMGPROP_JPEG2K_TILEHEIGHT = 285802501,
        GX_IMGPROP_JPEG2K_TILEWIDTH = 285802500,
        GX_IMGPROP_JPEG2K_TILEGRDTLY = 285802499,
        GX_IMGPROP_JPEG2K_TILEGRDTLX = 285802498,
        GX_IMGPROP_JPEG2K_IMGAREATLY = 285802497,
        GX_IMGPROP_JPEG2K_IMGAREATLX = 285802496,
        GX_IMGPROP_JPEG_EXT_DO_ZEROMEM = 285606144,
        GX_IMGPROP_JPEG_SMOOTHING_FACTOR = 285605898,
        GX_IMGPROP_JPEG_RESTART_IN_ROWS = 285605897,
        GX_IMGPROP_JPEG_RESTART_INTERVAL = 285605896,
        GX_IMGPROP_JPEG_OPTIMIZE_CODING = 285605895,
        GX_IMGPROP_JPEG_PROGRESSIVE = 285605894,
        GX_IMGPROP_JPEG_QUALITY = 285605893,
        GX_IMGPROP_JPEG_DO_BLOCK_SMOOTHING = 285605892,
        GX_IMGPROP_JPEG_DO_FANCY_UPSAMPLING = 285605891,
        GX_IMGPROP_JPEG_DCT_METHOD = 285605890,
        GX_IMGPROP_JPEG_SCALE_DENOM = 285605889,
        GX_IMGPROP_JPEG_SCALE_NUM = 285605888,
        GX_IMGPROP_BMP_ENABLERLE = 285540353,
        GX_IMGPROP_BMP_FORCE24BPP = 285540352
    }

    public enum GX_IMGFILEFORMATS
    {
        GX_WSQ = 7,
        GX_PNG = 6,
        GX_RAW = 5,
        GX_JPEG2K = 4,
        /// <summary>
        /// GX_JPEG2K and GX_JPEG2K_JP2 both have the value 4, so they compare equal and
        /// Enum.ToString may print either name.
        /// </summary>
        GX_JPEG2K_JP2 = 4,
        GX_JPEG2K_JPC = 3,
        GX_JPEG = 2,
        GX_BMP = 1
    }

    public enum GX_LOGLEVELS
    {
        /// <summary>
        /// The values rise from GX_NONE at 0 to GX_DEBUG2 at 9.
        /// </summary>
        GX_DEBUG2 = 9,
        GX_DEBUG = 8,
        GX_INFO3 = 7,
        GX_INFO2 = 6,
        GX_INFO = 5,
        GX_WARN = 4,
        GX_ERROR = 3,
        GX_FATAL = 2,
        GX_EMERG = 1,
        GX_NONE = 0
    }

    public enum GX_MIRRORFLAGS
    {
        GX_MIRROR_VERTICAL = 2,
        GX_MIRROR_HORIZONTAL = 1,
        GX_MIRROR_NOMIRROR = 0
    }

    public enum GX_PIXELFORMATS
    {
        /// <summary>
        /// FIRST and LAST share their values with GX_GRAY (1) and GX_GRBG (17), so they mark the
        /// range of defined formats, while GX_UNDEF 0 lies outside it.
        /// </summary>
        GX_FORMAT_LAST = 17,
        GX_FORMAT_FIRST = 1,
        GX_GRBG = 17,
        GX_RGGB = 16,
        GX_BGGR = 15,
        GX_GBRG = 14,
        GX_BGR12 = 13,
        GX_RGB12 = 12,
        GX_GRAY12 = 11,
        GX_YUV422 = 10,
        GX_BGRA = 9,
        GX_RGBA = 8,
        GX_BGR = 7,
        GX_RGB = 6,
        GX_BGR565 = 5,
        GX_RGB565 = 4,
        GX_BGR555 = 3,
        GX_RGB555 = 2,
        GX_GRAY = 1,
        GX_UNDEF = 0
    }

    public enum GX_PROPERTYTYPES
    {
        GX_PROPERTY_DEFAULT = 4,
        GX_PROPERTY_INHERIT = 3,
        GX_PROPERTY_DIRECT = 2,
        GX_PROPERTY_NOVALUE = 1,
        GX_PROPERTY_INVALID = 0
    }

    public enum GX_QUICKCONVERT
    {
        GX_CONVERT_QUICK = 1,
        GX_CONVERT_NORMAL = 0
    }

    public enum GX_QUICKDISPLAY
    {
        GX_DISPLAY_QUICK = 1,
        GX_DISPLAY_NORMAL = 0
    }

    public enum GX_SYSINFO_FLAGS
    {
        GX_SYSINFO_FLAG_PR = 6,
        GX_SYSINFO_FLAG_FACE = 5,
        GX_SYSINFO_FLAG_PARKINGLANE = 4,
        GX_SYSINFO_FLAG_ACCR = 3,
        GX_SYSINFO_FLAG_PARKING = 2,
        GX_SYSINFO_FLAG_FREEFLOW = 1
    }

    public enum GX_TEXT_FLAGS
    {
        GX_TEXT_THIN = 48,
        GX_TEXT_NORMAL = 32,
        GX_TEXT_BOLD = 16,
        GX_TEXT_STRAIGHT = 2,
        GX_TEXT_ITALIC = 1
    }

    public enum GX_VARIANT_FLAGS
    {
        GX_VARIANT_LAST = 512,
        GX_VARIANT_APPEND = 256,
        GX_VARIANT_BY_ORDER_AND_NAME = 16,
        /// <summary>
        /// BY_INDEX_AND_ID 3 equals BY_ID 1 plus BY_INDEX 2, and BY_INDEX_AND_NAME 10 equals
        /// BY_NAME 8 plus BY_INDEX 2.
        /// </summary>
        GX_VARIANT_BY_INDEX_AND_NAME = 10,
        GX_VARIANT_BY_NAME = 8,
        GX_VARIANT_BY_ORDER_AND_ID = 4,
        GX_VARIANT_BY_INDEX_AND_ID = 3,
        GX_VARIANT_BY_ID = 1,
        GX_VARIANT_BY_INDEX = 2
    }

    public enum GX_VARIANT_TYPES
    {
        GX_VARIANT_AS_UNICODE = 8323,
        GX_VARIANT_AS_ASCII = 8322,
        GX_VARIANT_AC_UNICODE = 4227,
        GX_VARIANT_AC_ASCII = 4226,
        GX_VARIANT_CONTAINER = 132,
        GX_VARIANT_UNICODE = 131,
        GX_VARIANT_ASCII = 130,
        GX_VARIANT_BINARY = 129,
        GX_VARIANT_LIST = 128,
        /// <summary>
        /// Each typed array value equals GX_VARIANT_ARRAY 64 plus the scalar type, for example 64 +
        /// 3 = 67 for FLOATARRAY. The AC and AS text types add 4096 and 8192 to ASCII 130 or
        /// UNICODE 131.
        /// </summary>
        GX_VARIANT_DATETIMEARRAY = 68,
        GX_VARIANT_FLOATARRAY = 67,
        GX_VARIANT_UINTARRAY = 66,
        GX_VARIANT_INTARRAY = 65,
        GX_VARIANT_ARRAY = 64,
        GX_VARIANT_DATETIME = 4,
        GX_VARIANT_FLOAT = 3,
        GX_VARIANT_UINT = 2,
        GX_VARIANT_INT = 1,
        GX_VARIANT_NULL = 0
    }

    public enum GX_ZLEVELS
    {
        /// <summary>
        /// These values, and those in GX_ZMETHODS and GX_ZSTRATEGIES, match zlib's numbering: -1
        /// selects the default level, and 0 to 9 trade speed for compression.
        /// </summary>
        GX_Z_DEFAULT_COMPRESSION = -1,
        GX_Z_BEST_COMPRESSION = 9,
        GX_Z_BEST_SPEED = 1,
        GX_Z_NO_COMPRESSION = 0
    }

    public enum GX_ZMETHODS
    {
        GX_Z_DEFLATED = 8
    }

    public enum GX_ZOOMMODES
    {
        GX_ZOOM_LINEAR = 1,
        GX_ZOOM_NEAREST = 0
    }

    public enum GX_ZSTRATEGIES
    {
        GX_Z_DEFAULT_STRATEGY = 0,
        GX_Z_FIXED = 4,
        GX_Z_RLE = 3,
        GX_Z_HUFFMAN_ONLY = 2,
        GX_Z_FILTERED = 1
    }
}
namespace ModuleSupport
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Security;
    using System.Security.Permissions;
    using System.Threading;

    /// <summary>
    /// Keeps a stack of EventHandler callbacks and runs them all when the app domain unloads or the
    /// process exits. All stack access is guarded by the static lock.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        // Methods
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // The lock is taken inside the finally of an empty try, after
            // PrepareConstrainedRegions. This means lockTaken is set exactly when Enter succeeds,
            // so the outer finally releases only a lock that is actually held.
            bool lockTaken = false;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                { }
                finally
                { Monitor.Enter(@lock, ref lockTaken); }
                // Prepares the handler ahead of time, so it does not need to be compiled while
                // unload is already in progress.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the singleton, because AddHandler and
            // SingletonDomainUnload both lock on it.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate is attached to both DomainUnload and ProcessExit, so the same routine
            // handles both events.
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical, PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                { }
                finally
                { Monitor.Enter(@lock, ref lockTaken); }
                // Enumerating a Stack goes from the most recently pushed item down, so handlers
                // run in the reverse order of registration. If a handler throws, the rest are
                // skipped, but the enumerator is still disposed and the lock released.
                IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                        ((EventHandler)enumerator.Current).Invoke(source, arguments);
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        // Fields
        private static object @lock;
        /// <summary>
        /// The single instance created by the static constructor; the private constructor prevents
        /// any other instance from being made.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;

    }
}
