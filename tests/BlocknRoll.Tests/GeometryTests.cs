/*
 * Tests the fitting components (minimal rectangles, surfaces and boxes), coplanar face grouping
 * and area reporting against shapes whose answers are known in advance. Rectangles are generated
 * in a plane at a given angle, so a minimal fit must return exactly those corners and that area.
 * Corner checks ignore order and compare within a tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace BlocknRoll.Tests
{
    public class GeometryTests : Host
    {
        /// <summary>
        /// Plane through (1, 2, 3) whose Y axis leans 45° from world Y toward world Z.
        /// </summary>
        private static readonly Plane Tilted = new Plane(new Point3d(1, 2, 3), Vector3d.XAxis, new Vector3d(0, 1, 1));

        /// <summary>The corners of a w x h rectangle turned by degrees in plane, its h side first.</summary>
        private static List<Point3d> Rect(Plane plane, double w, double h, double degrees, double z = 0)
        {
            // Degrees to radians, e.g. 30 gives π/6.
            double a = degrees * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            // Each corner (x, y) is rotated by the angle in plane coordinates; w=4, h=2 at 0°
            // gives (0,0), (0,2), (4,2), (4,0). z lifts the corners along the plane's normal.
            return new[] { (0.0, 0.0), (0.0, h), (w, h), (w, 0.0) }
                .Select(p => plane.Origin + plane.XAxis * (p.Item1 * c - p.Item2 * s) + plane.YAxis * (p.Item1 * s + p.Item2 * c) + plane.ZAxis * z).ToList();
        }

        /// <summary>
        /// Repeats the first corner so the polyline closes.
        /// </summary>
        private static Curve Closed(List<Point3d> corners) => new PolylineCurve(corners.Concat(corners.Take(1)));

        /// <summary>The surface's corners are the given ones, in any order, and it spans the given area.</summary>
        private static void AssertRectangle(object surface, List<Point3d> corners, double area)
        {
            var s = (Surface)surface;
            Interval u = s.Domain(0), v = s.Domain(1);
            // The surface's corners at its domain ends, taken in loop order so that neighbours
            // share an edge.
            var mine = new[] { s.PointAt(u.T0, v.T0), s.PointAt(u.T1, v.T0), s.PointAt(u.T1, v.T1), s.PointAt(u.T0, v.T1) };
            Assert.All(corners, c => Assert.True(mine.Min(m => m.DistanceTo(c)) < 1e-6, $"{c} is no corner"));
            // Edge vectors from corner 0 span a parallelogram whose cross product length is the
            // area, compared to 6 decimals.
            Assert.Equal(area, Vector3d.CrossProduct(mine[1] - mine[0], mine[3] - mine[0]).Length, 6);
        }

        /// <summary>
        /// Keeps the branch structure, one list of face breps per group.
        /// </summary>
        private static List<List<Brep>> Branches(BlocknRoll.TangentFaces c) =>
            c.Params.Output[0].VolatileData.Branches.Select(b => b.Select(g => (Brep)g.ScriptVariable()).ToList()).ToList();

        [Fact]
        public void MinimalBoundingBoxFitsEachCurveItsOwnSurface()
        {
            // A 4×2 rectangle turned 30° at the origin (area 8) and an unturned 3×1 one at (9, 0,
            // 0) (area 3); surfaces must come out in input order.
            List<Point3d> turned = Rect(Plane.WorldXY, 4, 2, 30), upright = Rect(new Plane(new Point3d(9, 0, 0), Vector3d.XAxis, Vector3d.YAxis), 3, 1, 0);
            var c = Run(new MinimalBoundingBox(), (object)new object[] { Closed(turned), Closed(upright) });
            Assert.Equal(2, Out(c, 0).Count);
            AssertRectangle(Out(c, 0)[0], turned, 8);
            AssertRectangle(Out(c, 0)[1], upright, 3);
        }

        [Fact]
        public void MinimalBoundingRectangleGivesTheRectangleBackOnATiltedPlane()
        {
            List<Point3d> corners = Rect(Tilted, 4, 2, 25);
            var c = Run(new MinimalBoundingRectangle(), corners.Cast<object>().ToArray(), Tilted);
            AssertRectangle(Out1(c, 0), corners, 8);
        }

        [Fact]
        public void MinimalBoundingRectangleWarnsOfNoPointsAndABadPlane()
        {
            var none = Run(new MinimalBoundingRectangle());
            // Plane.Unset must be rejected even when a point is given.
            var unset = Run(new MinimalBoundingRectangle(), new object[] { Point3d.Origin }, Plane.Unset);
            Assert.Equal(new[] { "No points provided." }, Warnings(none));
            Assert.Equal(new[] { "Invalid plane provided." }, Warnings(unset));
            Assert.Empty(Out(none, 0).Concat(Out(unset, 0)));
        }

        [Fact]
        public void MinimalBBox3DGivesTheTurnedBoxOwnCornersAndABrepOnThem()
        {
            var aside = new Plane(new Point3d(10, 0, 0), Vector3d.XAxis, Vector3d.YAxis);
            // A 4×2×1 box turned 30° around (10, 0, 0): bottom at z=0, top at z=1.
            List<Point3d> bottom = Rect(aside, 4, 2, 30), top = Rect(aside, 4, 2, 30, 1), box = bottom.Concat(top).ToList();
            var c = Run(new MinimalBBox3D(), new object[] { Closed(bottom), Closed(top) }, Plane.WorldXY);
            List<Point3d> corners = Out(c, 1).Cast<Point3d>().ToList();
            Assert.Equal(8, corners.Count);
            // Output 1 holds eight corners, each matching a box corner within 1e-9.
            Assert.All(box, p => Assert.True(corners.Min(q => q.DistanceTo(p)) < 1e-9, $"{p} is no corner"));
            var edges = ((Brep)Out1(c, 0)).Edges;
            Assert.Equal(12, edges.Count);
            // Output 0 is a Brep of 12 edges whose ends all lie on box corners.
            Assert.All(edges.SelectMany(e => new[] { e.PointAtStart, e.PointAtEnd }), p => Assert.True(box.Min(q => q.DistanceTo(p)) < 1e-9, $"{p} is off the box"));
        }

        [Fact]
        public void MinimalBBox3DRejectsABadPlaneAndNoCurves()
        {
            var unset = Run(new MinimalBBox3D(), new object[] { Closed(Rect(Plane.WorldXY, 2, 4, 0)) }, Plane.Unset);
            // Null leaves the curve input empty.
            var none = Run(new MinimalBBox3D(), null, Plane.WorldXY);
            Assert.Equal(new[] { "Please provide a valid plane." }, Errors(unset));
            Assert.Equal(new[] { "Please provide valid input curves." }, Errors(none));
            Assert.Empty(Out(unset, 1).Concat(Out(none, 1)));
        }

        [Fact]
        public void TangentFacesGroupsCoplanarNeighboursAndLeavesTheOthersAlone()
        {
            // A 4×3 rectangle with an extra vertex at (2, 0, 0), splitting the bottom side into
            // two collinear segments.
            var profile = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 0), new Point3d(0, 3, 0), new Point3d(0, 0, 0) });
            var extrusion = Run(new TangentFaces(), Extrusion.Create(profile, 1, true));
            var box = Run(new TangentFaces(), new BoundingBox(Point3d.Origin, new Point3d(1, 2, 3)).ToBrep());
            // A box's faces all meet at right angles, so each stands alone.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, Branches(box).Select(b => b.Count));
            List<List<Brep>> groups = Branches(extrusion);
            // Five side faces plus two caps make seven; the two sides along y=0 form the only
            // pair.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 2 }, groups.Select(b => b.Count).OrderBy(n => n));
            Assert.All(groups.Single(b => b.Count == 2), f => Assert.Equal(0, f.GetBoundingBox(Plane.WorldXY).Max.Y, 9));
        }

        [Fact]
        public void TaskAreaPutsEachAreaOnItsSourcePath()
        {
            var c = Add(new TaskArea());
            // Box 1×2×3 has area 2·(2+6+3)=22 on path {0;4}; an uncapped 4×2 extrusion of height 1
            // has perimeter 12 × 1 = 12 on {1}.
            c.Params.Input[0].PersistentData.Append(new GH_Brep(new BoundingBox(Point3d.Origin, new Point3d(1, 2, 3)).ToBrep()), new GH_Path(0, 4));
            c.Params.Input[0].PersistentData.Append(new GH_Brep(Extrusion.Create(Closed(Rect(Plane.WorldXY, 4, 2, 0)), 1, false).ToBrep(false)), new GH_Path(1));
            Gh.NewSolution(false);
            var output = c.Params.Output[0].VolatileData;
            Assert.Equal(new[] { new GH_Path(0, 4), new GH_Path(1) }, output.Paths);
            Assert.Equal(new[] { 22.0, 12.0 }, output.Branches.Select(b => Math.Round(((GH_Number)b.Single()).Value, 9)));
        }

        [Fact]
        public void TaskAreaDropsNullItems()
        {
            // Only the 4×2 surface counts, giving the single area 8.
            var c = Run(new TaskArea(), (object)new object[] { null, NurbsSurface.CreateFromCorners(Point3d.Origin, new Point3d(4, 0, 0), new Point3d(4, 2, 0), new Point3d(0, 2, 0)), null });
            Assert.Equal(new object[] { 8.0 }, Out(c, 0).Select(a => (object)Math.Round((double)a, 9)));
        }
    }
}
