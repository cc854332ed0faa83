/*
 * Captures the GUIDs of the objects currently selected in the active Rhino document, but only on
 * solves where Reset is true; otherwise it outputs an empty list. The GUIDs are output as strings,
 * which is the form taken by the text GUID inputs of the reference-removal components.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class SelectedObjects : GH_Component
    {
        public SelectedObjects() : base(
            "Objects by Selection",
            "SelObj",
            "Returns GUIDs of Rhino objects currently selected when reset is triggered",
            "BlocknRoll",
            "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Reset", "R", "Trigger to capture the current Rhino selection", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("GUIDs", "G", "GUIDs of selected Rhino objects", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool reset = false;

            // A missing Reset value is treated like false, so the output is still set to an empty
            // list.
            if (!DA.GetData(0, ref reset) || !reset)
            {
                // Retourner une liste vide tant que le reset est false
                DA.SetDataList(0, new List<string>());
                return;
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                // Unlike the reset branch, this path leaves the output unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Impossible d'accéder au document Rhino.");
                return;
            }

            // The two flags include lights and exclude grips in the returned selection.
            var selectedObjects = doc.Objects.GetSelectedObjects(true, false);
            List<string> guids = new List<string>();

            foreach (var obj in selectedObjects)
            {
                // Each Id is written in the default Guid string format, which Guid.TryParse
                // accepts when the strings are fed back in.
                guids.Add(obj.Id.ToString());
            }

            DA.SetDataList(0, guids);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("655F6C40-9B5B-4254-A4E6-4C350A78AF1C");
    }
}
