using System.Drawing;
using NUnit.Framework;

namespace GraphicTools.Tests
{
    public class BitmapToolsTests
    {
        [Test]
        public void FitsTheSideThatIsRelativelyLonger()
        {
            Assert.AreEqual(new Size(100, 50), BitmapTools.GetAspectSize(400, 200, 100, 100));
            Assert.AreEqual(new Size(50, 100), BitmapTools.GetAspectSize(200, 400, 100, 100));
        }

        [Test]
        public void ScalesToTheAspectSizeOrPadsAndCentresIt()
        {
            using (var source = new Bitmap(40, 20))
            {
                using (Graphics g = Graphics.FromImage(source))
                    g.Clear(Color.Red);

                using (Bitmap fitted = BitmapTools.ScaleKeepAspect(source, 10, 10, false))
                    Assert.AreEqual(new Size(10, 5), fitted.Size);

                using (Bitmap padded = BitmapTools.ScaleKeepAspect(source, 10, 10, true))
                {
                    Assert.AreEqual(new Size(10, 10), padded.Size);
                    Assert.AreEqual(0, padded.GetPixel(5, 0).A);          // margin above stays empty
                    Assert.AreEqual(Color.Red.ToArgb(), padded.GetPixel(5, 5).ToArgb());
                }
            }
        }
    }
}
