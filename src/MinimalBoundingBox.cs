/*
 * Component that finds, for each planar curve, a near-minimal rectangle around it in its own plane
 * and outputs one surface per curve that yields one. First, each curve's plane is turned so its X
 * axis follows the curve's longest segment. A coarse pass then tries 90 whole-degree rotations. A
 * fine pass tries 401 rotations in 0.01-degree steps, starting two degrees below the best coarse
 * angle. Both passes run in parallel over the curves and write per-curve rows of shared arrays,
 * and sequential loops between the passes pick the best areas. A curve whose plane cannot be found
 * gets a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class MinimalBoundingBox : GH_Component
    {
        public MinimalBoundingBox() : base("Minimal Bounding Box", "MinBBox", "Calculates minimal bounding box for a set of planar curves.", "BlocknRoll", "Util") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Planar curves to process", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Bounding Boxes", "B", "Minimal bounding surfaces", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            // A failed read of the curve list is reported as an empty input.
            if (!DA.GetDataList(0, curves))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input list is empty.");
                return;
            }

            int listCount = curves.Count;
            int NumOfAngleIntervals = 90;
            // 401 fine samples, numbered 0 through 400, at AngleIncrement degrees span 400 * 0.01
            // = 4 degrees.
            int FineOfAngleIntervals = 400;
            // Fine-pass step, in degrees.
            double AngleIncrement = 1.0 / 100;

            // Prepare shared data structures to allow thread synchronization
            int[,] angles = new int[listCount, NumOfAngleIntervals];
            int[] bestangleList = new int[listCount];
            double[] bestAreaList = new double[listCount];
            // areas is sized for the fine pass and shared by both passes: the coarse pass fills
            // columns 0 to 89, and the fine pass later overwrites columns 0 to 400 of each row.
            double[,] areas = new double[listCount, FineOfAngleIntervals + 1];
            Plane[] planes = new Plane[listCount];
            Box[,] boxes = new Box[listCount, FineOfAngleIntervals + 1];
            List<Surface> BBsurfaceAll = new List<Surface>();

            // 1st for
            Parallel.For(0, listCount, i =>
            {
                Curve item = curves[i];

                // Extract the plane from the item
                if (!item.TryGetPlane(out Plane plane, 0.1))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Failed to get plane for curve at index {i}");
                    // return ends only this curve's iteration; the other curves continue.
                    return;
                }

                planes[i] = plane;

                // Segment the curve manually if it's a polyline
                Curve[] segments;
                // Polylines are split into straight line segments; other curves go through
                // DuplicateSegments, which breaks polycurves and kinked curves into pieces.
                if (item.TryGetPolyline(out Polyline polyline))
                {
                    segments = polyline.GetSegments().Select(line => line.ToNurbsCurve()).ToArray();
                }
                else
                {
                    segments = item.DuplicateSegments();
                }

                if (segments.Length == 0)
                {
                    planes[i] = plane;
                }
                else
                {
                    // Find the longest segment in the exploded curves
                    Curve Maxline = segments.OrderByDescending(s => s.GetLength()).First();

                    // Compute the angle between the plane's XAxis and the longest segment direction
                    Vector3d segmentDirection = Maxline.PointAtEnd - Maxline.PointAtStart;
                    // VectorAngle measured in the plane gives the rotation from the X axis to the
                    // segment, in the range 0 to 2pi; e.g. a segment along the plane's Y axis
                    // gives pi/2.
                    double angle = Vector3d.VectorAngle(plane.XAxis, segmentDirection, plane);

                    // Rotate the plane to align with the longest segment
                    plane.Rotate(angle, plane.ZAxis);
                    planes[i] = plane;
                }


                // Coarse pass: one-degree steps from 0 to 89 cover every distinct rectangle
                // orientation, since a 90-degree turn gives the same rectangle.
                for (int j = 0; j < NumOfAngleIntervals; j++)
                {
                    Plane currentPlane = new Plane(plane);
                    currentPlane.Rotate(j * Math.PI / 180.0, plane.ZAxis);
                    // For a planar curve the box is nearly flat along the plane normal, so Area is
                    // about twice the footprint, w * l * 2, and ranks orientations by footprint.
                    BoundingBox boundingbox = item.GetBoundingBox(currentPlane);

                    areas[i, j] = boundingbox.Area;
                    angles[i, j] = j;
                }

            });

            // Sequential loop to find the best area and angle
            for (int i = 0; i < listCount; i++)
            {
                // Starting from MaxValue with a strict less-than keeps the first of equal areas,
                // favouring the smaller angle.
                double bestArea = double.MaxValue;
                int bestangle = 0;

                for (int j = 0; j < NumOfAngleIntervals; j++)
                {
                    if (areas[i, j] < bestArea)
                    {
                        bestArea = areas[i, j];
                        bestangle = angles[i, j];
                    }
                }

                bestAreaList[i] = bestArea;
                bestangleList[i] = bestangle;
            }

            // Second parallel loop
            Parallel.For(0, listCount, i =>
            {
                Curve item = curves[i];
                Plane plane = planes[i];
                Box currentbox = new Box();

                for (int j = 0; j <= FineOfAngleIntervals; j++)
                {
                    int splitAnglesTolerance = 2;
                    // Fine angles run from two degrees below to two degrees above the best coarse
                    // angle; e.g. a best angle of 10 gives 8.00, 8.01 and so on up to 12.00, and j
                    // = 150 gives 8 + 1.5 = 9.5 degrees.
                    double angle = (bestangleList[i] - splitAnglesTolerance) + j * AngleIncrement;
                    Plane currentPlane = new Plane(plane);

                    currentPlane.Rotate(angle * Math.PI / 180.0, plane.ZAxis);
                    BoundingBox localMBbox = item.GetBoundingBox(currentPlane);

                    // This overwrites the coarse areas in the same row; the coarse winner is
                    // already stored in bestangleList, so it is not needed again.
                    areas[i, j] = localMBbox.Area;
                    // Storing the Box keeps the rotated frame together with the extents, so the
                    // winning rectangle sits in world space without recomputation.
                    currentbox = new Box(currentPlane, localMBbox);
                    boxes[i, j] = currentbox;
                }
            });

            // Sequential loop to find the best area and angle
            for (int j = 0; j < listCount; j++)
            {
                double globalBestArea = double.MaxValue;
                Box globalBestBox = new Box();

                Surface CreatedBBsrf = null;
                List<Point3d> cornerPoint = new List<Point3d>();

                // All 401 fine samples are compared.
                for (int i = 0; i <= FineOfAngleIntervals; i++)
                {
                    if (areas[j, i] < globalBestArea)
                    {
                        globalBestArea = areas[j, i];
                        globalBestBox = boxes[j, i];
                    }
                }

                // Extract the corner points from the box
                // Box corners: the first four form one face, used as the rectangle's corners.
                foreach (Point3d point in globalBestBox.GetCorners())
                {
                    cornerPoint.Add(point);
                }

                // Create the surface from the corner points
                if (cornerPoint.Count >= 4)
                {
                    // The first four box corners form one face; CreateFromCorners turns them into
                    // a flat four-sided surface.
                    CreatedBBsrf = NurbsSurface.CreateFromCorners(cornerPoint[0], cornerPoint[1], cornerPoint[2], cornerPoint[3]);
                }

                // A null surface adds nothing, so the output can be shorter than the input list
                // and lose index correspondence with the curves.
                if (CreatedBBsrf != null)
                {
                    BBsurfaceAll.Add(CreatedBBsrf);
                }
            }

            // Output the results to Grasshopper
            DA.SetDataList(0, BBsurfaceAll);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("971E4A80-F18E-4EDA-9226-C666F5F42693");
    }
}
