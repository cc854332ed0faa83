// Stand-in for RhinoCommon's points, vectors, intervals, planes and transforms, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d other) => (this - other).Length;

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Vector3d
    {
        public double X, Y, Z;

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool Unitize()
        {
            double length = Length;
            if (length == 0 || double.IsNaN(length)) return false;
            X /= length; Y /= length; Z /= length;
            return true;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>The dot product.</summary>
        public static double Multiply(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        /// <summary>The angle from a to b, counterclockwise in the plane, from 0 to 2π.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            double angle = Math.Atan2(Multiply(b, plane.YAxis), Multiply(b, plane.XAxis))
                - Math.Atan2(Multiply(a, plane.YAxis), Multiply(a, plane.XAxis));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Interval
    {
        public double T0, T1;

        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

        public double Mid => (T0 + T1) / 2;

        internal double ParameterAt(double normalized) => T0 + normalized * (T1 - T0);
        internal double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        /// <summary>
        /// RhinoCommon lets callers set XAxis, YAxis and ZAxis. Here the setters are private, so
        /// only the constructors and Rotate change the axes.
        /// </summary>
        public Vector3d XAxis { get; private set; }
        public Vector3d YAxis { get; private set; }
        public Vector3d ZAxis { get; private set; }

        /// <summary>A plane through origin; the Y direction is made square to the X direction.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Vector3d z = Vector3d.CrossProduct(xDirection, yDirection);
            xDirection.Unitize();
            z.Unitize();
            Origin = origin;
            XAxis = xDirection;
            YAxis = Vector3d.CrossProduct(z, xDirection);
            ZAxis = z;
        }

        public Plane(Plane other) : this() { this = other; }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

        /// <summary>
        /// RhinoCommon's Plane.Unset fills the origin and all three axes with RhinoMath.UnsetValue.
        /// Here only the origin is unset, as NaN, and the axes come out as world X, Y and Z, so
        /// IsValid fails on the NaN check alone.
        /// </summary>
        public static Plane Unset => new Plane(new Point3d(double.NaN, double.NaN, double.NaN), Vector3d.XAxis, Vector3d.YAxis);

        public bool IsValid
        {
            get
            {
                bool Unit(Vector3d v) => Math.Abs(v.Length - 1) < 1e-9;
                return !double.IsNaN(Origin.X + Origin.Y + Origin.Z) && Unit(XAxis) && Unit(YAxis) && Unit(ZAxis)
                    && Math.Abs(Vector3d.Multiply(XAxis, YAxis)) < 1e-9
                    && (Vector3d.CrossProduct(XAxis, YAxis) - ZAxis).Length < 1e-9;
            }
        }

        /// <summary>Turns the axes by angle (radians) about axis, through the origin.</summary>
        public bool Rotate(double angle, Vector3d axis)
        {
            Transform rotation = Transform.Rotation(angle, axis, Point3d.Origin);
            XAxis = rotation.Apply(XAxis);
            YAxis = rotation.Apply(YAxis);
            ZAxis = rotation.Apply(ZAxis);
            return axis.Length > 0;
        }

        /// <summary>Gives the point's coordinates along this plane's axes.</summary>
        public bool RemapToPlaneSpace(Point3d point, out Point3d planePoint)
        {
            Vector3d d = point - Origin;
            planePoint = new Point3d(Vector3d.Multiply(d, XAxis), Vector3d.Multiply(d, YAxis), Vector3d.Multiply(d, ZAxis));
            return IsValid;
        }

        internal Point3d PointAt(double x, double y, double z) => Origin + XAxis * x + YAxis * y + ZAxis * z;
    }

    /// <summary>A 4x4 transformation matrix, row by row.</summary>
    public struct Transform
    {
        private double[] m;

        private Transform(double[] values) { m = values; }

        private double this[int row, int column] => m == null ? 0 : m[row * 4 + column];

        public static Transform Identity => new Transform(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public bool IsZero => m == null || m.All(v => v == 0);

        public static Transform Translation(Vector3d motion) =>
            new Transform(new double[] { 1, 0, 0, motion.X, 0, 1, 0, motion.Y, 0, 0, 1, motion.Z, 0, 0, 0, 1 });

        /// <summary>Rotation by angle (radians) about axis through center, counterclockwise seen from the axis' tip.</summary>
        public static Transform Rotation(double angle, Vector3d axis, Point3d center)
        {
            axis.Unitize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = axis.X, y = axis.Y, z = axis.Z;
            var rotation = new Transform(new double[]
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
                0, 0, 0, 1,
            });
            Vector3d offset = center - Point3d.Origin;
            return Translation(offset) * rotation * Translation(offset * -1);
        }

        /// <summary>Maps the frame of plane0 onto the frame of plane1.</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1)
        {
            Transform Frame(Plane p) => new Transform(new double[]
            {
                p.XAxis.X, p.YAxis.X, p.ZAxis.X, p.Origin.X,
                p.XAxis.Y, p.YAxis.Y, p.ZAxis.Y, p.Origin.Y,
                p.XAxis.Z, p.YAxis.Z, p.ZAxis.Z, p.Origin.Z,
                0, 0, 0, 1,
            });
            Plane p0 = plane0;
            Transform toLocal = new Transform(new double[]
            {
                p0.XAxis.X, p0.XAxis.Y, p0.XAxis.Z, 0,
                p0.YAxis.X, p0.YAxis.Y, p0.YAxis.Z, 0,
                p0.ZAxis.X, p0.ZAxis.Y, p0.ZAxis.Z, 0,
                0, 0, 0, 1,
            }) * Translation(Point3d.Origin - p0.Origin);
            return Frame(plane1) * toLocal;
        }

        public static Transform operator *(Transform a, Transform b)
        {
            var product = new double[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    for (int k = 0; k < 4; k++)
                        product[row * 4 + column] += a[row, k] * b[k, column];
            return new Transform(product);
        }

        public static Point3d operator *(Transform t, Point3d p)
        {
            double w = t[3, 0] * p.X + t[3, 1] * p.Y + t[3, 2] * p.Z + t[3, 3];
            if (w == 0) w = 1;
            return new Point3d(
                (t[0, 0] * p.X + t[0, 1] * p.Y + t[0, 2] * p.Z + t[0, 3]) / w,
                (t[1, 0] * p.X + t[1, 1] * p.Y + t[1, 2] * p.Z + t[1, 3]) / w,
                (t[2, 0] * p.X + t[2, 1] * p.Y + t[2, 2] * p.Z + t[2, 3]) / w);
        }

        internal Vector3d Apply(Vector3d v) => new Vector3d(
            this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
            this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
            this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
    }

    public struct BoundingBox
    {
        public Point3d Min, Max;

        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }

        public BoundingBox(IEnumerable<Point3d> points) : this()
        {
            this = Unset;
            foreach (Point3d p in points)
                Union(new BoundingBox(p, p));
        }

        /// <summary>
        /// RhinoCommon's BoundingBox.Unset uses RhinoMath.UnsetValue corners. This one uses NaN,
        /// and IsValid is false for it only because every comparison with NaN is false.
        /// </summary>
        public static BoundingBox Unset => new BoundingBox(
            new Point3d(double.NaN, double.NaN, double.NaN), new Point3d(double.NaN, double.NaN, double.NaN));

        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Min = new Point3d(Math.Min(Min.X, other.Min.X), Math.Min(Min.Y, other.Min.Y), Math.Min(Min.Z, other.Min.Z));
            Max = new Point3d(Math.Max(Max.X, other.Max.X), Math.Max(Max.Y, other.Max.Y), Math.Max(Max.Z, other.Max.Z));
        }

        /// <summary>The surface area of the box.</summary>
        public double Area
        {
            get
            {
                Vector3d d = Max - Min;
                return IsValid ? 2 * (d.X * d.Y + d.Y * d.Z + d.Z * d.X) : 0;
            }
        }

        /// <summary>The bottom face counterclockwise, then the top face.</summary>
        public Point3d[] GetCorners() => new[]
        {
            new Point3d(Min.X, Min.Y, Min.Z), new Point3d(Max.X, Min.Y, Min.Z),
            new Point3d(Max.X, Max.Y, Min.Z), new Point3d(Min.X, Max.Y, Min.Z),
            new Point3d(Min.X, Min.Y, Max.Z), new Point3d(Max.X, Min.Y, Max.Z),
            new Point3d(Max.X, Max.Y, Max.Z), new Point3d(Min.X, Max.Y, Max.Z),
        };

        public Brep ToBrep() => new Box(Plane.WorldXY, this).ToBrep();
    }

    /// <summary>A box given by a plane and an extent in that plane's coordinates.</summary>
    public struct Box
    {
        private readonly Plane plane;
        private readonly BoundingBox extent;

        public Box(Plane basePlane, BoundingBox box) { plane = basePlane; extent = box; }

        /// <summary>The corners in world coordinates, in BoundingBox.GetCorners order.</summary>
        public Point3d[] GetCorners()
        {
            Plane frame = plane;
            return extent.GetCorners().Select(c => frame.PointAt(c.X, c.Y, c.Z)).ToArray();
        }

        /// <summary>The six faces of the box, each wound outwards.</summary>
        public Brep ToBrep()
        {
            Point3d[] c = GetCorners();
            int[][] faces = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            return new Brep(faces.Select(f => f.Select(i => c[i])));
        }
    }

    public struct Line
    {
        public Point3d From, To;

        public Line(Point3d from, Point3d to) { From = from; To = to; }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { From, To });
    }

    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points) : base(points) { }

        public Line[] GetSegments() => Enumerable.Range(0, Math.Max(0, Count - 1)).Select(i => new Line(this[i], this[i + 1])).ToArray();
    }
}
