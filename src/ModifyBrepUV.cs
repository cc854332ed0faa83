/*
 * Reparameterizes every face of a Brep, or of an Extrusion turned into a Brep, so that both
 * surface directions run from 0 to 2, and outputs the result. Inputs that cannot become a Brep are
 * passed through unchanged.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;


using System;

using BlocknRoll.Properties;

namespace BlocknRoll
{
    public class ModifyBrepUV : GH_Component
    {
        public ModifyBrepUV()
            : base("Modify Brep UV", "ModBrepUV", "Modifies the UV domain of a Brep or Extrusion.", "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Brep or Extrusion to modify", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Modified Brep", "B", "Modified Brep with updated UV domains", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object inputGeometry = null;
            if (!DA.GetData(0, ref inputGeometry))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No geometry provided.");
                return;
            }

            Brep sourceBrep = null;


            // Goo is first cast to Brep. When that fails, an Extrusion cast is tried and
            // converted, with the true argument splitting faces at kinks.
            if (inputGeometry is IGH_GeometricGoo goo)
            {
                if (!goo.CastTo(out sourceBrep))
                {
                    if (goo.CastTo(out Extrusion extrusion))
                    {
                        sourceBrep = extrusion.ToBrep(true);
                    }
                }
            }
            else if (inputGeometry is Brep brep)
            {
                sourceBrep = brep;
            }
            else if (inputGeometry is Extrusion extrusion)
            {
                sourceBrep = extrusion.ToBrep(true);
            }

            // Unsupported geometry is returned as given, so downstream components still receive
            // data.
            if (sourceBrep == null)
            {
                DA.SetData(0, inputGeometry);
                return;
            }



            // Editing a duplicate keeps the incoming Brep, which other components may share,
            // unchanged.
            Brep modifiedBrep = sourceBrep.DuplicateBrep();

            foreach (BrepFace face in modifiedBrep.Faces)
            {
                // SetDomain changes only the parameter values, not the shape. For example, a face
                // whose U ran from 0 to 10 now runs from 0 to 2, so the old u = 5 becomes 1.
                face.SetDomain(0, new Interval(0, 2));
                face.SetDomain(1, new Interval(0, 2));
            }

            DA.SetData(0, modifiedBrep);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("9F36802A-43C4-4569-8F5D-4C5BD1217089");
    }
}
