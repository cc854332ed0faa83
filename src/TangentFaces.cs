/*
 * Groups the faces of a Brep into sets joined by tangent shared edges and outputs each set as one
 * branch of face copies. ComputeTangency visits every face in order and starts a depth-first walk
 * from each face not yet claimed. GetTangentFaces_Recursive adds the face to the current branch
 * and follows neighbours that IsFaceTangent accepts. IsFaceTangent uses SameEdge to find a common
 * edge and compares the two face normals at its midpoint. A shared mask of unvisited faces makes
 * sure each face lands in exactly one branch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace BlocknRoll
{
    public class TangentFaces : GH_Component
    {
        /// <summary>
        /// Static, so it is shared by every instance of this component. It goes up by one on each
        /// solve and becomes the first element of every output path. As a result, the same Brep
        /// yields different path numbers on each run.
        /// </summary>
        private static int runCount;

        public TangentFaces(): base("Tangent Faces", "TangFaces","Finds tangent faces in a Brep","BlocknRoll","Util")
        {
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Input Brep", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Tangent Faces", "TF", "Tangent faces in the Brep", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            if (!DA.GetData(0, ref brep))
            {
                return;
            }
            runCount++;
            DA.SetDataTree(0, ComputeTangency(brep));
        }

        public DataTree<object> ComputeTangency(Brep brep)
        {
            // One flag per face, where true means the face has not been placed in any branch yet.
            // Recursion clears a flag before following neighbours, so a face is never added twice.
            bool[] unsetMask = new bool[brep.Faces.Count];
            for (int i = 0; i < brep.Faces.Count; i++)
            {
                unsetMask[i] = true;
            }

            DataTree<object> tree = new DataTree<object>();
            for (int i = 0; i < brep.Faces.Count; i++)
            {
                // The path passed here is replaced at level 0. An already visited face returns at
                // once and adds nothing, so BranchCount only grows when a new group really starts.
                GetTangentFaces_Recursive(i, brep, tree, new GH_Path(runCount, tree.BranchCount), unsetMask, 0);
            }
            return tree;
        }

        public void GetTangentFaces_Recursive(int faceIndex, Brep brep, DataTree<object> tree, GH_Path currentPath, bool[] unsetMask, int level)
        {
            // The level cap limits the recursion depth. Beyond 10000 steps, a long chain of
            // tangent faces stops growing. Faces past that point stay unvisited and later start
            // branches of their own.
            if (level >= 10000 || !unsetMask[faceIndex])
            {
                return;
            }

            unsetMask[faceIndex] = false;
            BrepFace currentFace = brep.Faces[faceIndex];
            int[] adjacentFaceIndices = currentFace.AdjacentFaces();

            if (level == 0)
            {
                // A new path {runCount, BranchCount} points to the next unused branch. Example: on
                // the third run, with two groups already built, the path is {3;2}. Deeper calls
                // keep the path they were given, so tangent neighbours join the same branch.
                currentPath = new GH_Path(runCount, tree.BranchCount);
            }

            tree.Add(currentFace.DuplicateFace(true), currentPath);

            foreach (int adjacentFaceIndex in adjacentFaceIndices)
            {
                if (unsetMask[adjacentFaceIndex] && IsFaceTangent(currentFace, brep.Faces[adjacentFaceIndex], brep))
                {
                    GetTangentFaces_Recursive(adjacentFaceIndex, brep, tree, currentPath, unsetMask, level + 1);
                }
            }
        }

        public bool IsFaceTangent(BrepFace a, BrepFace b, Brep brep)
        {
            // Only the first common edge found is tested, even if the two faces share several
            // edges.
            int edgeIndex = SameEdge(a.AdjacentEdges(), b.AdjacentEdges());
            if (edgeIndex == -1)
            {
                return false;
            }

            BrepEdge edge = brep.Edges[edgeIndex];
            Point3d point = edge.PointAt(edge.Domain.Mid);

            if (a.ClosestPoint(point, out double uA, out double vA) && b.ClosestPoint(point, out double uB, out double vB))
            {
                Vector3d normalA = a.NormalAt(uA, vA);
                Vector3d normalB = b.NormalAt(uB, vB);
                // Surface normals are unit vectors, so the dot product is the cosine of the angle
                // between them. The threshold 0.99 accepts angles under about 8.1 degrees. Taking
                // the absolute value also accepts normals that point in opposite directions.
                return Math.Abs(Vector3d.Multiply(normalA, normalB)) > 0.99;
            }

            return false;
        }

        public int SameEdge(int[] edgesA, int[] edgesB)
        {
            // A set built from the first face's edges makes each membership check quick. The
            // result is the first edge of b, in b's order, that a also uses, or -1 if the two
            // faces share no edge.
            HashSet<int> setA = new HashSet<int>(edgesA);
            foreach (int edge in edgesB)
            {
                if (setA.Contains(edge))
                {
                    return edge;
                }
            }
            return -1;
        }



        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("B585440D-501E-4902-83F6-3AF04EF980CC"); }
        }
    }
}
