/*
 * Builds WPF triangle meshes for a sphere and a flat disc. Setting Radius or Separators stores r
 * or n and calls the subclass's CalculateGeometry, which replaces Points and TriangleIndices with
 * new collections. Nothing builds a mesh on construction, so both stay null until a setter runs.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace SolneDor.Controls
{
    abstract class RoundMesh3D
    {
        #region Private Field
        protected int n = 10;
        protected int r = 20;
        protected Point3DCollection points;
        protected Int32Collection triangleIndices;
        protected abstract void CalculateGeometry();
        #endregion
        #region Public Method

        public virtual int Radius
        {
            set { r = value; CalculateGeometry(); }
            get { return r; }
        }

        public virtual int Separators
        {
            set { n = value; CalculateGeometry(); }
            get { return n; }
        }


        public Point3DCollection Points
        {
            get { return points; }
        }

        public Int32Collection TriangleIndices
        {
            get { return triangleIndices; }
        }

        #endregion
    }

    class SphereGeometry3D : RoundMesh3D
    {
        #region Private Field
        
        protected override void CalculateGeometry()
        {
            // A quarter turn split into n+1 steps, so 4n+4 steps make a full circle: for n = 10, h
            // = π/22 and each ring has 44 points.
            double h = 1.5707963267948966/(n + 1);
            int shapeResolution = 4*n + 4;
            points = new Point3DCollection();
            triangleIndices = new Int32Collection();
            // There are 2n+1 rings from latitude -n·h to n·h, stored bottom to top with ring k
            // starting at index k·shapeResolution. The top pole follows at index
            // shapeResolution·(2n+1) and the bottom pole one after it.
            var i=-n;
            for(; i<=n;++i)
            {
                var phi = r*Math.Cos(h*i);
                var y = r*Math.Sin(h*i);
                for(int j=0; j<=shapeResolution-1; ++j)
                {
                    var z = phi * Math.Sin(h * j)*-1;
                    var x = phi * Math.Cos(h * j);
                    points.Add(new Point3D(x, y, z));
                }
            }
            points.Add(new Point3D(0,r,0));
            points.Add(new Point3D(0,-1*r,0));

            // Create a collection of triangle indices
            for (i = 0; i < n*2; i++)
            {
                // Joins ring i to ring i+1 with two triangles per segment; (j+1) % shapeResolution
                // wraps the last segment back to the ring's first point.
                for (int j = 0; j < shapeResolution; j++)
                {
                    triangleIndices.Add(i * shapeResolution + j);
                    triangleIndices.Add(i * shapeResolution + (j + 1) % shapeResolution + shapeResolution);
                    triangleIndices.Add(i * shapeResolution + j + shapeResolution);

                    triangleIndices.Add(i * shapeResolution + (j + 1) % shapeResolution + shapeResolution);
                    triangleIndices.Add(i * shapeResolution + j);
                    triangleIndices.Add(i * shapeResolution + (j + 1) % shapeResolution);
                }
            }
            // The loop above leaves i at 2n, the top ring, which this cap fans into the top pole;
            // the bottom cap below fans ring 0 with the vertex order reversed.
            for (int j = 0; j < shapeResolution; j++)
            {
                triangleIndices.Add(i * shapeResolution + j);
                triangleIndices.Add(i * shapeResolution + (j + 1) % shapeResolution);
                triangleIndices.Add(shapeResolution * (2 * n + 1));
            }
            for (int j = 0; j < shapeResolution; j++)
            {
                triangleIndices.Add((j+1)%shapeResolution);
                triangleIndices.Add(j);
                triangleIndices.Add(shapeResolution * (2 * n + 1)+1);
            }
        }
        #endregion

    }

    class Ellipse3d:SphereGeometry3D
    {
        /// <summary>
        /// Each setter rebuilds the mesh, so it is built twice, ending with r = 30 and n = 5: 24
        /// points per ring, 11 rings and two poles.
        /// </summary>
        public Ellipse3d()
        {
            Radius = 30;
            Separators = 5;
        }   
    }

    class DiscGeometry3D:RoundMesh3D
    {


        protected override void CalculateGeometry()
        {
            // Index 0 is the centre, followed by 4n+4 rim points in the y = 0 plane; triangles fan
            // out from the centre and the last one wraps to rim point 1, e.g. (0, 44, 1) for n =
            // 10.
            var pointsCount = 4*n + 4;
            points = new Point3DCollection(pointsCount + 1);
            triangleIndices = new Int32Collection((pointsCount + 1)*3);
            points.Add(new Point3D(0, 0, 0));
            for (var i = 0; i < pointsCount; i++)
            {
                var phi = 1.5707963267948966/(n + 1)* i;
                points.Add(new Point3D(r*Math.Cos(phi), 0, -1*r*Math.Sin(phi)));
                triangleIndices.Add(0);
                triangleIndices.Add(i + 1);
                triangleIndices.Add(i == pointsCount-1 ? 1 : (i + 2));
            }
        }

    }
}
