namespace SolneDor.Base
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows;
    using System.Xml.Serialization;
    using Point = System.Windows.Point;

    /// <summary>
    /// This class is used to calibrate the vehicle tracking of the VCA
    /// </summary>
    public class VehicleCalibrationData : CalibrationData
    {
        /// <summary>The top center point.</summary>
        public Point TopCenter = new Point(-1, -1);

        /// <summary>All tire points.</summary>
        public List<VcaTire> Tires = new List<VcaTire>();

        /// <summary>Gets the absolute data with the pixel values.</summary>
        /// <param name="relativeData">The relative data.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>
        /// the absolute calibration data
        /// </returns>
        public static VehicleCalibrationData GetAbsoluteData(VehicleCalibrationData relativeData, double width, double height)
        {
            // Head and foot stay at their default (0, 0). Tire order and types are carried over
            // one for one.
            var data = new VehicleCalibrationData();

            // relativeData and its BoundingBox must be non-null. Fractions scale to pixels, e.g.
            // (0.5, 0.25) on 800x600 gives (400, 150).
            var borboxpoints = new Point[relativeData.BoundingBox.Length];
            for (var i = 0; i < borboxpoints.Length; i++)
            {
                var relativePoint = relativeData.BoundingBox[i];
                var boundpoint = new Point(relativePoint.X * width, relativePoint.Y * height);
                borboxpoints[i] = boundpoint;
            }

            data.BoundingBox = borboxpoints;

            // no headpoint no footpoint for vehicles

            // calculate the Tires
            var tires = new List<VcaTire>();
            for (var i = 0; i < relativeData.Tires.Count; i++)
            {
                var tireRelative = relativeData.Tires[i];
                Point tirepoint = new Point(-1, -1);
                // If either coordinate equals the -1 marker, the whole tire stays (-1, -1) rather
                // than being scaled. Example: (0.5, -1) is not turned into (400, -600).
                if (tireRelative.Position.X != -1 && tireRelative.Position.Y != -1)
                {
                    tirepoint = new Point(tireRelative.Position.X * width, tireRelative.Position.Y * height);
                }

                var absoluteTire = new VcaTire(tirepoint, tireRelative.Type);
                tires.Add(absoluteTire);
            }

            data.Tires = tires;

            // calculate topCenter
            data.TopCenter = new Point((relativeData.TopCenter.X * width), (relativeData.TopCenter.Y * height));

            return data;
        }

        /// <summary>
        /// Gets the front left.
        /// </summary>
        /// <value>
        /// The front left.
        /// </value>
        public Point FrontLeft
        {
            get
            {
                // Find returns the first tire of that type. A missing tire yields the (-1, -1)
                // marker rather than null.
                var vehTire = this.Tires.Find(i => i.Type == VcaCarTire.FRONT_LEFT);
                if (vehTire == null)
                {
                    return new Point(-1, -1);
                }

                return vehTire.Position;
            }
        }

        /// <summary>
        /// Gets the front right.
        /// </summary>
        /// <value>
        /// The front right.
        /// </value>
        public Point FrontRight
        {
            get
            {
                var vehTire = this.Tires.Find(i => i.Type == VcaCarTire.FRONT_RIGHT);
                if (vehTire == null)
                {
                    return new Point(-1, -1);
                }

                return vehTire.Position;
            }
        }

        /// <summary>
        /// Gets the rear left.
        /// </summary>
        /// <value>
        /// The rear left.
        /// </value>
        public Point RearLeft
        {
            get
            {
                var vehTire = this.Tires.Find(i => i.Type == VcaCarTire.REAR_LEFT);
                if (vehTire == null)
                {
                    return new Point(-1, -1);
                }

                return vehTire.Position;
            }
        }

        /// <summary>
        /// Gets the rear right.
        /// </summary>
        /// <value>
        /// The rear right.
        /// </value>
        public Point RearRight
        {
            get
            {
                var vehTire = this.Tires.Find(i => i.Type == VcaCarTire.REAR_RIGHT);
                if (vehTire == null)
                {
                    return new Point(-1, -1);
                }

                return vehTire.Position;
            }
        }

        /// <summary>Adds the tire.</summary>
        /// <param name="p">The position.</param>
        /// <param name="type">The type.</param>
        public void AddTire(Point p, VcaCarTire type)
        {
            // find all tires with the given type
            VcaTire tire = this.Tires.Find(i => (i.Type == type));
            // AddTire keeps at most one tire per type. Tires is a public list, though, so direct
            // additions can still create duplicates.
            if (tire == null)
            {
                this.Tires.Add(new VcaTire(p, type));
                return;
            }
            
            // if we are here, tires already exist, overrite the current ones
            this.Tires.Remove(tire);
            // and add the new one
            this.Tires.Add(new VcaTire(p, type));
        }

        /// <summary>
        /// Adds the tire.
        /// </summary>
        /// <param name="tire">The tire.</param>
        public void AddTire(VcaTire tire)
        {
            // The tire instance itself is not stored. A new one is built from its position and
            // type, so a null tire throws.
            this.AddTire(tire.Position, tire.Type);
        }

    }
}
