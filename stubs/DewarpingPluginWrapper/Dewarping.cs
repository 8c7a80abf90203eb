// Stand-in for the .NET wrapper that loads a camera maker's dewarping plug-in DLL and calls it: only the members that
// SolneDor.Media's AxisDewarping calls. The plug-in is a native Windows DLL that can't be loaded here, so Load
// reports it as not found and the caller stops with its "plug-in not found" error before any other call.
using System;

namespace OnSSIDewarpingWrapper
{
    public unsafe class OnSSIDewarping : IDisposable
    {
        private bool _loaded;

        /// <summary>Loads the plug-in from the given path: false when it is missing or can't be loaded on this system.</summary>
        public bool Load(string dllPath)
        {
            _loaded = false;
            return _loaded;
        }

        public void SetOrientation(int orientation) { }

        public void SetLayout(int layout) { }

        public int CheckFrame(void* frame, int bytesPerPixel, int width, int height) => _loaded ? 0 : -1;

        public int DewarpFrame(void* input, int bytesPerPixel, int width, int height, int pitch, void* output, int* outWidth, int* outHeight, int* outPitch) => -1;

        public void GetPanTiltZoom(float* pan, float* tilt, float* zoom, int viewId) { }

        public void SetPanTiltZoom(float pan, float tilt, float zoom, int viewId, bool relative) { }

        public void HandleMouseDown(int x, int y) { }

        public void HandleMouseScroll(int direction) { }

        public void Dispose() { }
    }
}
