/*
 * Component that, when its boolean input is true, lists the full path of every non-deleted layer
 * in the active Rhino document. A false or unread input outputs an empty list. If there is no
 * active document, it also outputs an empty list and reports an error.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;


namespace BlocknRoll
{
    public class LayerTable : GH_Component
    {
        public LayerTable()
          : base("LayersTable", "LayerPaths", "Returns full paths of all layers in the document", "BlocknRoll", "Layers") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("GO", "GO", "Get layer full paths", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("FullPaths", "FP", "List of layer full paths", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool get = false;
            // An unread input is treated the same as false, so the document is queried only when
            // the input is explicitly true.
            if (!DA.GetData(0, ref get) || !get)
            {
                DA.SetDataList(0, new List<string>()); // Return empty if input is false
                return;
            }

            // The document is taken from RhinoDoc.ActiveDoc at solve time, so results follow
            // whichever document is active then.
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No active Rhino document.");
                DA.SetDataList(0, new List<string>());
                return;
            }

            List<string> layerPaths = new List<string>();

            foreach (Layer layer in doc.Layers)
            {
                // Exclude deleted layers
                if (!layer.IsDeleted)
                {
                    // FullPath gives the parent chain joined with "::", e.g. Walls::Exterior, so
                    // child layers with the same name under different parents stay distinct.
                    layerPaths.Add(layer.FullPath);
                }
            }

            DA.SetDataList(0, layerPaths);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("A005340A-2069-4E16-8C45-B7016FD89956");
    }
}
