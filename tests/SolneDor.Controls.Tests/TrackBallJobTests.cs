using NUnit.Framework;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The ball a 3D view such as the PTZ trackball shows from outside: the sphere mesh, whose triangles WPF draws with
    /// the front material where their corners run counter-clockwise as seen.
    /// </summary>
    public class TrackBallJobTests
    {
        [Test]
        public void EveryTriangleOfTheSphereFacesOutwards()
        {
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
            var sphere = new Ellipse3d();

            for (int k = 0; k < sphere.TriangleIndices.Count; k += 3)
            {
                var a = sphere.Points[sphere.TriangleIndices[k]];
                var b = sphere.Points[sphere.TriangleIndices[k + 1]];
                var c = sphere.Points[sphere.TriangleIndices[k + 2]];
                // The normal (b - a) x (c - a) against the triangle's centre, seen from the sphere's centre.
                double nx = (b.Y - a.Y) * (c.Z - a.Z) - (b.Z - a.Z) * (c.Y - a.Y);
                double ny = (b.Z - a.Z) * (c.X - a.X) - (b.X - a.X) * (c.Z - a.Z);
                double nz = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
                Assert.Greater(nx * (a.X + b.X + c.X) + ny * (a.Y + b.Y + c.Y) + nz * (a.Z + b.Z + c.Z), 0, "triangle " + k / 3);
            }
        }
    }
}
