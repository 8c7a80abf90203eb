// Stand-in for the .NET wrapper of the panomorph lens maker's native library (DotNetIMV1Wrapper.CameraInterface). The
// native library, and with it its lens descriptions, isn't held here: it knows no lenses.
namespace DotNetIMV1Wrapper
{
    public class CameraInterface
    {
        public static int StaticGetLensDescriptionCount() => 0;

        /// <summary>
        /// The first of StaticGetLensDescriptionCount() lens descriptions that lie one after the other; none here.
        /// </summary>
        public static unsafe sbyte* StaticGetLensDescription() => null;
    }
}
