// Stand-in for RhinoCommon's geometry (curves as polylines, Brep faces as planar polygons), written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
        /// <summary>Every point that defines the geometry, in world coordinates.</summary>
        internal abstract IEnumerable<Point3d> DefiningPoints();

        internal abstract void ApplyTransform(Transform xform);

        public abstract GeometryBase Duplicate();

        public bool Transform(Transform xform)
        {
            ApplyTransform(xform);
            return !xform.IsZero;
        }

        /// <summary>The box around the geometry in the coordinates of plane.</summary>
        public BoundingBox GetBoundingBox(Plane plane) =>
            new BoundingBox(DefiningPoints().Select(p => { plane.RemapToPlaneSpace(p, out Point3d local); return local; }));
    }

    /// <summary>A degree-1 curve through its points; its domain runs from 0 to the segment count.</summary>
    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> points;

        internal Curve(IEnumerable<Point3d> vertices) { points = vertices.ToList(); }

        internal override IEnumerable<Point3d> DefiningPoints() => points;

        internal override void ApplyTransform(Transform xform) { points = points.Select(p => xform * p).ToList(); }

        public override GeometryBase Duplicate()
        {
            var copy = (Curve)MemberwiseClone();
            copy.points = new List<Point3d>(points);
            return copy;
        }

        public Point3d PointAtStart => points[0];
        public Point3d PointAtEnd => points[points.Count - 1];

        public Interval Domain => new Interval(0, points.Count - 1);

        public Point3d PointAt(double t)
        {
            int segment = Math.Max(0, Math.Min(points.Count - 2, (int)Math.Floor(t)));
            return points[segment] + (points[segment + 1] - points[segment]) * (t - segment);
        }

        public double GetLength() => Enumerable.Range(1, points.Count - 1).Sum(i => points[i].DistanceTo(points[i - 1]));

        /// <summary>The curve's plane (normal after the points' winding); false for a straight or non-planar curve.</summary>
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = Plane.Unset;
            Vector3d normal = new Vector3d();
            for (int i = 0; i < points.Count; i++)
            {
                Point3d a = points[i], b = points[(i + 1) % points.Count];
                normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (normal.Length < 1e-12)
            {
                // An open polyline encloses no area with its closing segment only when it is straight.
                Vector3d first = points.Select(p => p - points[0]).FirstOrDefault(d => d.Length > tolerance);
                normal = points.Select(p => Vector3d.CrossProduct(first, p - points[0])).FirstOrDefault(n => n.Length > 1e-12);
                if (normal.Length < 1e-12) return false;
            }
            Vector3d xAxis = points.Select(p => p - points[0]).First(d => d.Length > 0);
            plane = new Plane(points[0], xAxis, Vector3d.CrossProduct(normal, xAxis));
            Plane fit = plane;
            return points.All(p => { fit.RemapToPlaneSpace(p, out Point3d local); return Math.Abs(local.Z) <= tolerance; });
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(points);
            return true;
        }

        public Curve[] DuplicateSegments() =>
            Enumerable.Range(1, points.Count - 1).Select(i => (Curve)new PolylineCurve(new[] { points[i - 1], points[i] })).ToArray();
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    /// <summary>
    /// A surface evaluated on the unit square and mapped to its two domains; by default the bilinear
    /// patch of four corners (0,0), (1,0), (1,1), (0,1).
    /// </summary>
    public abstract class Surface : GeometryBase
    {
        internal Point3d[] corners = new Point3d[4];
        private Interval[] domains = { new Interval(0, 1), new Interval(0, 1) };

        internal virtual Point3d Evaluate(double s, double t)
        {
            Point3d bottom = corners[0] + (corners[1] - corners[0]) * s;
            Point3d top = corners[3] + (corners[2] - corners[3]) * s;
            return bottom + (top - bottom) * t;
        }

        internal override IEnumerable<Point3d> DefiningPoints() => corners;

        internal override void ApplyTransform(Transform xform) { corners = corners.Select(p => xform * p).ToArray(); }

        public override GeometryBase Duplicate()
        {
            var copy = (Surface)MemberwiseClone();
            copy.corners = (Point3d[])corners.Clone();
            Array.Copy(domains, copy.domains = new Interval[2], 2);
            return copy;
        }

        public Interval Domain(int direction) => domains[direction];

        public bool SetDomain(int direction, Interval domain)
        {
            if (domain.T0 >= domain.T1) return false;
            domains[direction] = domain;
            return true;
        }

        public Point3d PointAt(double u, double v) =>
            Evaluate(domains[0].NormalizedParameterAt(u), domains[1].NormalizedParameterAt(v));

        public Vector3d NormalAt(double u, double v)
        {
            double s = domains[0].NormalizedParameterAt(u), t = domains[1].NormalizedParameterAt(v);
            Vector3d normal = Vector3d.CrossProduct(Derivative(s, t, true), Derivative(s, t, false));
            normal.Unitize();
            return normal;
        }

        private Vector3d Derivative(double s, double t, bool alongS)
        {
            const double h = 1e-6;
            double s0 = Math.Max(0, s - h), s1 = Math.Min(1, s + h), t0 = Math.Max(0, t - h), t1 = Math.Min(1, t + h);
            return alongS ? (Evaluate(s1, t) - Evaluate(s0, t)) * (1 / (s1 - s0)) : (Evaluate(s, t1) - Evaluate(s, t0)) * (1 / (t1 - t0));
        }

        /// <summary>The parameters of the surface point nearest to point (Gauss-Newton steps from the middle).</summary>
        public bool ClosestPoint(Point3d point, out double u, out double v)
        {
            double s = 0.5, t = 0.5;
            for (int step = 0; step < 20; step++)
            {
                Vector3d ds = Derivative(s, t, true), dt = Derivative(s, t, false), r = point - Evaluate(s, t);
                double a = Vector3d.Multiply(ds, ds), b = Vector3d.Multiply(ds, dt), c = Vector3d.Multiply(dt, dt);
                double det = a * c - b * b;
                if (det == 0) break;
                double rs = Vector3d.Multiply(r, ds), rt = Vector3d.Multiply(r, dt);
                s = Math.Max(0, Math.Min(1, s + (c * rs - b * rt) / det));
                t = Math.Max(0, Math.Min(1, t + (a * rt - b * rs) / det));
            }
            u = domains[0].ParameterAt(s);
            v = domains[1].ParameterAt(t);
            return true;
        }

        /// <summary>The surface as a Brep: one face for a planar patch.</summary>
        internal virtual Brep ToBrepInternal() => new Brep(new[] { corners });
    }

    public class NurbsSurface : Surface
    {
        /// <summary>The bilinear patch through four corners, in order around it.</summary>
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            var surface = new NurbsSurface();
            surface.corners = new[] { corner1, corner2, corner3, corner4 };
            return surface;
        }
    }

    /// <summary>A planar polygon face; its surface is the rectangle around the polygon in its plane.</summary>
    public class BrepFace : Surface
    {
        internal List<Point3d> loop;
        internal Brep brep;

        internal BrepFace(Brep owner, IEnumerable<Point3d> polygon)
        {
            brep = owner;
            loop = polygon.ToList();
            new PolylineCurve(loop).TryGetPlane(out Plane plane, double.MaxValue);
            BoundingBox box = new PolylineCurve(loop).GetBoundingBox(plane);
            corners = box.GetCorners().Take(4).Select(c => plane.PointAt(c.X, c.Y, 0)).ToArray();
        }

        internal override IEnumerable<Point3d> DefiningPoints() => loop;

        internal override void ApplyTransform(Transform xform)
        {
            base.ApplyTransform(xform);
            loop = loop.Select(p => xform * p).ToList();
        }

        internal double Area()
        {
            Vector3d sum = new Vector3d();
            for (int i = 0; i < loop.Count; i++)
                sum += Vector3d.CrossProduct(loop[i] - Point3d.Origin, loop[(i + 1) % loop.Count] - Point3d.Origin);
            return sum.Length / 2;
        }

        public int[] AdjacentEdges()
        {
            int index = brep.Faces.ToList().IndexOf(this);
            return brep.EdgeFaces.Select((faces, edge) => faces.Contains(index) ? edge : -1).Where(e => e >= 0).ToArray();
        }

        public int[] AdjacentFaces()
        {
            int index = brep.Faces.ToList().IndexOf(this);
            return brep.EdgeFaces.Where(faces => faces.Contains(index)).SelectMany(f => f).Where(f => f != index).Distinct().ToArray();
        }

        public Brep DuplicateFace(bool duplicateMeshes)
        {
            var copy = new Brep(new[] { loop });
            copy.Faces[0].SetDomain(0, Domain(0));
            copy.Faces[0].SetDomain(1, Domain(1));
            return copy;
        }
    }

    /// <summary>An edge, the segment between two faces' shared corners.</summary>
    public class BrepEdge : Curve
    {
        internal BrepEdge(Point3d from, Point3d to) : base(new[] { from, to }) { }
    }

    /// <summary>A boundary of planar polygon faces; a segment shared by two faces is one edge.</summary>
    public class Brep : GeometryBase
    {
        private List<BrepFace> faces;

        internal Brep(IEnumerable<IEnumerable<Point3d>> polygons) { faces = polygons.Select(p => new BrepFace(this, p)).ToList(); }

        public IReadOnlyList<BrepFace> Faces => faces;

        public IReadOnlyList<BrepEdge> Edges => EdgeList().Select(e => new BrepEdge(e.Item1, e.Item2)).ToList();

        /// <summary>For each edge, the indices of the faces along it.</summary>
        internal List<int>[] EdgeFaces => EdgeList().Select(e => e.Item3).ToArray();

        private List<Tuple<Point3d, Point3d, List<int>>> EdgeList()
        {
            var edges = new List<Tuple<Point3d, Point3d, List<int>>>();
            for (int f = 0; f < faces.Count; f++)
            {
                List<Point3d> loop = faces[f].loop;
                for (int i = 0; i < loop.Count; i++)
                {
                    Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                    if (a.DistanceTo(b) < 1e-9) continue;
                    var shared = edges.FirstOrDefault(e =>
                        (e.Item1.DistanceTo(a) < 1e-9 && e.Item2.DistanceTo(b) < 1e-9) || (e.Item1.DistanceTo(b) < 1e-9 && e.Item2.DistanceTo(a) < 1e-9));
                    if (shared == null) edges.Add(Tuple.Create(a, b, new List<int> { f }));
                    else shared.Item3.Add(f);
                }
            }
            return edges;
        }

        internal override IEnumerable<Point3d> DefiningPoints() => faces.SelectMany(f => f.loop);

        internal override void ApplyTransform(Transform xform) { faces.ForEach(f => f.ApplyTransform(xform)); }

        public override GeometryBase Duplicate() => DuplicateBrep();

        public Brep DuplicateBrep()
        {
            var copy = new Brep(faces.Select(f => f.loop));
            for (int i = 0; i < faces.Count; i++)
            {
                copy.faces[i].SetDomain(0, faces[i].Domain(0));
                copy.faces[i].SetDomain(1, faces[i].Domain(1));
            }
            return copy;
        }

        public static Brep CreateFromBox(BoundingBox box) => box.ToBrep();
    }

    /// <summary>A planar profile moved along its plane's normal: the bottom and top profiles, and whether it is capped.</summary>
    public class Extrusion : Surface
    {
        private List<Point3d> bottom, top;
        private bool capped;

        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            if (!planarCurve.TryGetPlane(out Plane plane, 1e-6)) return null;
            var profile = planarCurve.points;
            return new Extrusion
            {
                bottom = new List<Point3d>(profile),
                top = profile.Select(p => p + plane.ZAxis * height).ToList(),
                capped = cap && profile[0].DistanceTo(profile[profile.Count - 1]) < 1e-9,
            };
        }

        internal override Point3d Evaluate(double s, double t)
        {
            var along = new PolylineCurve(bottom).PointAt(s * (bottom.Count - 1));
            return along + (new PolylineCurve(top).PointAt(s * (top.Count - 1)) - along) * t;
        }

        internal override IEnumerable<Point3d> DefiningPoints() => bottom.Concat(top);

        internal override void ApplyTransform(Transform xform)
        {
            bottom = bottom.Select(p => xform * p).ToList();
            top = top.Select(p => xform * p).ToList();
        }

        public override GeometryBase Duplicate()
        {
            var copy = (Extrusion)base.Duplicate();
            copy.bottom = new List<Point3d>(bottom);
            copy.top = new List<Point3d>(top);
            return copy;
        }

        /// <summary>A side face per profile segment, and the two caps when capped.</summary>
        public Brep ToBrep(bool splitKinkyFaces)
        {
            // Each profile segment gets its own side face whatever splitKinkyFaces says; in Rhino
            // only true splits the side at the kinks, while false leaves one kinked side face.
            var polygons = Enumerable.Range(1, bottom.Count - 1)
                .Select(i => (IEnumerable<Point3d>)new[] { bottom[i - 1], bottom[i], top[i], top[i - 1] }).ToList();
            if (capped)
            {
                polygons.Add(bottom.Take(bottom.Count - 1).Reverse());
                polygons.Add(top.Take(top.Count - 1));
            }
            return new Brep(polygons);
        }

        internal override Brep ToBrepInternal() => ToBrep(true);
    }

    /// <summary>A reference to a block definition, placed by a transform.</summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform)
        {
            ParentIdefId = instanceDefinitionId;
            Xform = transform;
        }

        public Guid ParentIdefId { get; }
        public Transform Xform { get; private set; }

        /// <summary>The points of the definition's members in the active document, placed by Xform.</summary>
        internal override IEnumerable<Point3d> DefiningPoints()
        {
            var definition = RhinoDoc.ActiveDoc?.InstanceDefinitions.FindId(ParentIdefId);
            Transform xform = Xform;
            return definition == null ? Enumerable.Empty<Point3d>()
                : definition.GetObjects().SelectMany(o => o.Geometry.DefiningPoints()).Select(p => xform * p);
        }

        internal override void ApplyTransform(Transform xform) { Xform = xform * Xform; }

        public override GeometryBase Duplicate() => new InstanceReferenceGeometry(ParentIdefId, Xform);
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }

        /// <summary>The Brep's area, the sum of its faces' areas; only the area is computed.</summary>
        public static AreaMassProperties Compute(Brep brep, bool area, bool firstMoments, bool secondMoments, bool productMoments) =>
            brep == null ? null : new AreaMassProperties { Area = area ? brep.Faces.Sum(f => f.Area()) : 0 };
    }
}
