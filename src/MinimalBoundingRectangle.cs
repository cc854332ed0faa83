/*
 * Finds the smallest-area rectangle around a set of points in a chosen plane and returns it as a
 * surface. The plane is moved to the first point and rotated about its normal in whole-degree
 * steps from 0 to 89. At each step the points are re-expressed in the rotated frame, and the angle
 * whose axis-aligned box has the least area is kept. A second pass scans two degrees either side
 * of that angle in tenth-degree steps. The winning box is built as a surface in the rotated frame,
 * turned back by the same angle and mapped from world XY onto the plane.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace BlocknRoll
{
    public class MinimalBoundingRectangle : GH_Component
    {
        public MinimalBoundingRectangle()
          : base("MinimalBoundingRectangle", "MinBoxRect", "Calculates minimal bounding box for a set of planar points.", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "List of points to process", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pln", "Reference plane for projection and bounding box calculation", GH_ParamAccess.item, Plane.WorldXY);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Rectangle", "Rect", "The minimal bounding rectangle as a surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>();
            Plane plane = Plane.Unset;

            if (!DA.GetDataList(0, points) || points.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No points provided.");
                return;
            }

            if (!DA.GetData(1, ref plane) || !plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid plane provided.");
                return;
            }

            if (points.Count > 0)
            {
                // Rotations below pivot about the plane's origin, so this puts the pivot on the
                // first point while keeping the plane's axes.
                plane.Origin = points[0];
            }

            // Ninety one-degree steps are enough because an axis-aligned rectangle looks the same
            // after a quarter turn, so angles 0 to 89 cover every orientation.
            int angleSteps = 90;
            double[] areas = new double[angleSteps];
            BoundingBox[] boundingBoxes = new BoundingBox[angleSteps];

            // Each iteration writes only its own slot of areas and boundingBoxes and only reads
            // points, so the iterations share no writable state.
            Parallel.For(0, angleSteps, i =>
            {
                Plane rotatedPlane = new Plane(plane);
                rotatedPlane.Rotate(i * Math.PI / 180.0, plane.ZAxis);

                var rotatedPoints = points.Select(pt =>
                {
                    rotatedPlane.RemapToPlaneSpace(pt, out Point3d relativePoint);
                    return relativePoint;
                }).ToList();

                BoundingBox localBox = new BoundingBox(rotatedPoints);
                boundingBoxes[i] = localBox;
                areas[i] = localBox.Area;
            });

            double minArea = areas.Min();
            // IndexOf returns the first of any tied minima. The index doubles as the angle in
            // degrees because the step is one degree, so index 37 means a 37-degree turn.
            int minIndex = Array.IndexOf(areas, minArea);

            double initialAngle = minIndex;

            double minimalArea = double.MaxValue;
            BoundingBox minimalBox = BoundingBox.Unset;
            double minimalAngle = 0;

            // Scans from initialAngle minus 2 to plus 2 in 0.1-degree steps, e.g. 35.0 to about
            // 39.0 for index 37. Repeated addition of 0.1 drifts, so the last sample can fall just
            // short of the upper bound.
            for (double angle = initialAngle - 2; angle <= initialAngle + 2; angle += 0.1)
            {
                Plane refinedPlane = new Plane(plane);
                refinedPlane.Rotate(angle * Math.PI / 180.0, plane.ZAxis);

                var refinedPoints = points.Select(pt =>
                {
                    refinedPlane.RemapToPlaneSpace(pt, out Point3d relativePoint);
                    return relativePoint;
                }).ToList();

                BoundingBox localBox = new BoundingBox(refinedPoints);
                double localArea = localBox.Area;

                // Strict less-than keeps the earliest angle when several give the same area.
                if (localArea < minimalArea)
                {
                    minimalArea = localArea;
                    minimalBox = localBox;
                    minimalAngle = angle;
                }
            }

            if (!minimalBox.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to find a refined bounding box.");
                DA.SetData(0, null);
                return;
            }

            Point3d[] corners = minimalBox.GetCorners();

            // The box corners are coordinates in the refined frame. Rotating them by the same
            // angle about world Z gives coordinates in the unrotated plane's frame, and
            // PlaneToPlane then places them in world space.
            Transform rotateToOriginal = Transform.Rotation(minimalAngle * Math.PI / 180.0, Vector3d.ZAxis, Point3d.Origin);
            Transform planeTransform = Transform.PlaneToPlane(Plane.WorldXY, plane);

            // The first four box corners are used as the rectangle's outline.
            NurbsSurface surface = NurbsSurface.CreateFromCorners(corners[0], corners[1], corners[2], corners[3]);

            if (surface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create a rectangle from the bounding box.");
                DA.SetData(0, null);
                return;
            }

            Surface rotatedSurface = (Surface)surface.Duplicate();
            rotatedSurface.Transform(rotateToOriginal);

            Surface finalSurface = (Surface)rotatedSurface.Duplicate();
            finalSurface.Transform(planeTransform);

            DA.SetData(0, finalSurface);
        }

        protected override Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("FE279036-2CAC-4A5D-8732-3FEF15CE51C6"); }
        }
    }
}
