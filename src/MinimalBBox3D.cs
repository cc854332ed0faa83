/*
 * Component that looks for a small bounding box of a set of curves. It rotates the given plane
 * about its own Z axis in whole degrees from 0 to 89 and measures the curves' combined box in each
 * rotated frame. The rotations run in parallel, each writing only its own slot of shared arrays.
 * The rotation with the least box area is rebuilt as an oriented box and output as a Brep with its
 * eight corners. Only rotation about the plane's normal is tried, so the box's height axis follows
 * the input plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace BlocknRoll
{
    public class MinimalBBox3D : GH_Component
    {
        public MinimalBBox3D() : base("Minimal Bounding Box 3D", "MinBBox3D", "Calculates minimal bounding box for a Brep.", "BlocknRoll", "Utilities") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Input edge curves of the Brep", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "P", "Reference plane for rotation", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Bounding Box", "B", "Minimal 3D bounding box", GH_ParamAccess.item);
            pManager.AddPointParameter("Corners", "C", "Corners of the optimal bounding box", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> inputCurves = new List<Curve>();
            Plane inputPlane = Plane.WorldXY;

            if (!DA.GetDataList(0, inputCurves) || inputCurves.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please provide valid input curves.");
                return;
            }

            if (!DA.GetData(1, ref inputPlane) || !inputPlane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please provide a valid plane.");
                return;
            }

            // Ninety one-degree steps cover every distinct orientation, because a box in a frame
            // turned by 90 degrees about Z is the same box with its axes swapped.
            int NumOfAngleIntervals = 90;

            // Prepare shared data structures to allow thread synchronization
            double[] areas = new double[NumOfAngleIntervals];
            // Both arrays are indexed by angle in degrees; each parallel iteration writes only
            // index i, so no locking is needed.
            BoundingBox[] boundingBoxes = new BoundingBox[NumOfAngleIntervals];

            // Parallel loop to calculate bounding boxes for different rotations
            System.Threading.Tasks.Parallel.For(0, NumOfAngleIntervals, i =>
            {
                // A fresh copy per iteration keeps the shared inputPlane unchanged, since
                // Plane.Rotate modifies the plane it is called on.
                Plane rotatedPlane = new Plane(inputPlane);
                // Iteration i rotates by i degrees, e.g. i = 30 gives 30 * pi / 180 ≈ 0.5236
                // radians.
                rotatedPlane.Rotate(i * Math.PI / 180.0, inputPlane.ZAxis);

                // Starting from Unset lets the first Union simply take the first curve's box.
                BoundingBox bbox = BoundingBox.Unset;

                foreach (Curve curve in inputCurves)
                {
                    // The box is in the rotated plane's coordinates; its area still compares
                    // across rotations.
                    BoundingBox curveBBox = curve.GetBoundingBox(rotatedPlane);
                    bbox.Union(curveBBox);
                }

                boundingBoxes[i] = bbox;
                // Area is the total surface area of the box, so the comparison weighs all three
                // dimensions, not only the footprint.
                areas[i] = bbox.Area;
            });

            // Find the best bounding box with the smallest area
            double minArea = areas.Min();
            // IndexOf returns the first match, so ties go to the smallest angle.
            int bestAngleIndex = Array.IndexOf(areas, minArea);
            Plane bestPlane = new Plane(inputPlane);
            bestPlane.Rotate(bestAngleIndex * Math.PI / 180.0, inputPlane.ZAxis);
            // The extents are in rotated-plane coordinates, so pairing them with the same rotated
            // plane places the box back in world space.
            Box bestBoundingBox = new Box(bestPlane, boundingBoxes[bestAngleIndex]);

            // Extract corner points from the best bounding box
            Point3d[] boundingboxCorner = bestBoundingBox.GetCorners();

            // Output the results to Grasshopper
            DA.SetData(0, bestBoundingBox.ToBrep());
            DA.SetDataList(1, boundingboxCorner);
        }



        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("B91C9D9E-2796-40A6-9C3F-94A395ECFA2E");
    }

}
