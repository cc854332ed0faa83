/*
 * Turns a list of GUID strings into detached copies of the matching objects in the active Rhino
 * document, so downstream Grasshopper components work on geometry no longer tied to the document.
 * SolveInstance parses each string and looks up the object. It then appends a duplicated geometry
 * and a duplicated attribute set to two parallel lists, which go to the two outputs in the same
 * order.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using BlocknRoll.Properties;
using Rhino;

namespace BlocknRoll
{
    public class RemoveGeoReference : GH_Component
    {
        public RemoveGeoReference() : base("RemoveGeometryReference", "XGref",
            "Transforms referenced Rhino Geometries into virtual Grasshopper objects",
            "BlocknRoll", "Blocks") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Referenced GUIDs", "G", "List of GUIDs referencing Rhino objects", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Objects", "O", "Virtual objects (geometry or instances)", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "A", "Attributes of the original objects", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> guidStrings = new List<string>();
            DA.GetDataList(0, guidStrings);

            List<GeometryBase> geometries = new List<GeometryBase>();
            List<ObjectAttributes> attributesList = new List<ObjectAttributes>();

            foreach (string guidStr in guidStrings)
            {
                // A string that does not parse as a GUID is skipped silently, and so is a GUID
                // with no matching object, so both outputs can be shorter than the input; e.g.
                // three inputs with one malformed string give two items in each output.
                if (Guid.TryParse(guidStr, out Guid guid))
                {
                    RhinoObject rhinoObj = RhinoDoc.ActiveDoc.Objects.Find(guid);
                    if (rhinoObj != null)
                    {
                        // Duplicate returns a copy, so changing the output geometry does not
                        // change the document object; the attributes are duplicated below for the
                        // same reason.
                        GeometryBase geom = rhinoObj.Geometry.Duplicate();
                        geometries.Add(geom);
                        // Adding the attributes in the same branch as the geometry keeps both
                        // outputs the same length, with index i describing the same source object.
                        attributesList.Add(rhinoObj.Attributes.Duplicate());
                    }
                }
            }

            DA.SetDataList(0, geometries);
            DA.SetDataList(1, attributesList);
        }

        protected override System.Drawing.Bitmap Icon => Resource1.RemoveGeoReference.ToBitmap();

        public override Guid ComponentGuid => new Guid("D392A39A-56CB-4869-BA75-ABC548F5D2A8");
    }
}
