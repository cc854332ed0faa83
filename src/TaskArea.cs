/*
 * Computes the area of every Brep in an input tree in parallel and returns a tree of the same
 * shape. SolveInstance flattens the tree into a list of Breps and a parallel list of their paths.
 * It fills an array of areas with Parallel.For, then appends each area back under its recorded
 * path. ComputeSurfaceArea returns 0 for a null Brep or a failed computation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace BlocknRoll
{
    public class TaskArea : GH_Component
    {
        public TaskArea()
            : base("Parallel Area Calculator", "AreaCalc", "Calculates the areas of multiple Breps, Meshes, and closed planar curves in parallel.",
                   "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surfaces", "S", "Surfaces to calculate areas for", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Areas", "A", "Calculated areas", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Brep> surfaceTree;
            if (!DA.GetDataTree(0, out surfaceTree))
                return;

            // Flatten the data tree into a list while keeping track of paths and indices
            List<Brep> surfaces = new List<Brep>();
            // paths[k] is the branch path of surfaces[k]. The two lists grow together, so one
            // index links a Brep, its path and its area.
            List<GH_Path> paths = new List<GH_Path>(); // Store original paths
            for (int i = 0; i < surfaceTree.Branches.Count; i++)
            {
                var branch = surfaceTree.Branches[i];
                var path = surfaceTree.Paths[i];
                foreach (var ghBrep in branch)
                {
                    // Null items are dropped here. Later items in the same branch then move up one
                    // place in the output, and a branch with only nulls produces no output branch.
                    if (ghBrep != null)
                    {
                        surfaces.Add(ghBrep.Value);
                        paths.Add(path);
                    }
                }
            }

            double[] areas = new double[surfaces.Count];

            // Process areas in parallel
            Parallel.For(0, surfaces.Count, i =>
            {
                // Each iteration writes only its own slot of areas, so no locking is needed
                // between threads.
                areas[i] = ComputeSurfaceArea(surfaces[i]);
            });

            // Rebuild the data tree
            GH_Structure<GH_Number> areaOutput = new GH_Structure<GH_Number>();

            // Appending in list order keeps the original item order within each branch, because
            // flattening walked the branches and items in order.
            for (int j = 0; j < areas.Length; j++)
            {
                GH_Path originalPath = paths[j];
                double areaValue = areas[j];
                areaOutput.Append(new GH_Number(areaValue), originalPath);
            }

            DA.SetDataTree(0, areaOutput);
        }

        private double ComputeSurfaceArea(Brep surface)
        {
            double surfaceArea = 0.0;
            if (surface != null)
            {
                // Only the area is requested. The first, second and product moment flags are
                // false, so those values are not computed.
                AreaMassProperties amp = AreaMassProperties.Compute(surface, true, false, false, false);
                if (amp != null)
                {
                    surfaceArea = amp.Area;
                }
            }
            return surfaceArea;
        }


        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("9A20D2D6-FE26-4152-A01A-F70D4BF01479");
    }
}
