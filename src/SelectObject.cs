/*
 * Replaces the current Rhino selection with the objects whose GUIDs are given, but only while
 * Select is true, and skips GUIDs with no object. The text output reports completion whenever both
 * inputs are present, whether or not anything was selected.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;

namespace BlocknRoll
{
    public class SelectObject : GH_Component
    {
        public SelectObject() : base("SelectObjects", "SelObjs", "Selects objects in the Rhino document by their GUIDs",
    "BlocknRoll", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("GUIDs", "G", "List of GUIDs of the objects to select", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Select", "S", "Set to true to select the objects", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("A", "A", "Output parameter", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Guid> guids = new List<Guid>();
            bool select = false;

            // If either input is missing, the solve ends with no output at all.
            if (!DA.GetDataList(0, guids) || !DA.GetData(1, ref select)) return;

            if (select)
            {
                var doc = RhinoDoc.ActiveDoc;
                if (doc == null) return;

                // Clearing first makes the result exactly the given objects instead of adding them
                // to the previous selection.
                doc.Objects.UnselectAll();
                foreach (var guid in guids)
                {
                    // The lookup filters out GUIDs with no object in the document before Select is
                    // called on them.
                    var obj = doc.Objects.FindId(guid);
                    if (obj != null)
                    {
                        doc.Objects.Select(guid, true, true, true);
                    }
                }
            }

            DA.SetData(0, "Selection complete");
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("B2C1BC7A-65F2-4AE2-A3A0-EB12D69C7FD5");
    }
}
