/*
 * Grasshopper component that takes one item, unwraps the value behind its Grasshopper wrapper, and
 * outputs a copy of the attributes of the Rhino object found there. Inputs that are not goo, or
 * whose value is not a RhinoObject, produce an error and leave the output empty.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class GetObjectAttributes : GH_Component
    {
        public GetObjectAttributes() : base("GetObjectAttributes", "GetAttr", "Gets the attributes of a geometry or block instance", "BlocknRoll", "Attributes") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "Input geometry or block instance", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Attributes", "A", "Object attributes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object inputObject = null;
            if (!DA.GetData(0, ref inputObject)) return;

            IGH_Goo gooObject = inputObject as IGH_Goo;
            if (gooObject != null)
            {
                // Only goo whose script value is a RhinoObject passes the cast; anything else
                // falls through to the error at the end of the method.
                RhinoObject rhinoObject = gooObject.ScriptVariable() as RhinoObject;
                if (rhinoObject != null)
                {
                    // Duplicate outputs a separate attributes object rather than the live one held
                    // by the document object.
                    ObjectAttributes attributes = rhinoObject.Attributes.Duplicate();
                    DA.SetData(0, attributes);
                    return;
                }
            }

            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid Rhino object.");
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resource1.GetObjectAttributes.ToBitmap();
        public override Guid ComponentGuid => new Guid("7C5BC223-FACB-436C-B2F3-6AF80E5F8F19");
    }
}
