/*
 * Builds a Rhino block definition in the active document from Grasshopper inputs, but only when
 * the Create toggle is true. Each object input becomes a GeometryBase. A GH_Instance becomes an
 * InstanceReferenceGeometry that nests its definition with its stored transform, and any other
 * item must cast to geometry, which is duplicated. The name, insertion point and geometry then go
 * to the document's instance definition table, and the attribute list is passed along only when it
 * is non-empty. Result reports whether the table returned a usable index.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class AddBlockDefinition : GH_Component
    {
        public AddBlockDefinition()
          : base("AddBlockDefinition", "AddDef",
              "Creates a block definition from provided objects and attributes",
              "BlocknRoll", "Blocks")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads these parameters by position. Only Attributes at index 2 is
            // optional, so the order here must stay in step with the GetData indices.
            pManager.AddTextParameter("Name", "N", "Name of the block to create", GH_ParamAccess.item);
            pManager.AddGenericParameter("Objects", "O", "List of objects or virtual instances to include in the block", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "A", "Attributes to apply to each object", GH_ParamAccess.list);
            pManager[2].Optional = true;

            pManager.AddPointParameter("Insertion Point", "P", "Insertion point for the block", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddBooleanParameter("Create", "C", "Set to true to create the block", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Block Definition", "D", "The newly created block definition", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result", "R", "True if the operation was successful", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            List<Grasshopper.Kernel.Types.IGH_Goo> objects = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            List<ObjectAttributes> attributes = new List<ObjectAttributes>();
            Point3d insertionPoint = Point3d.Origin;
            bool create = false;

            // A missing required input or a false Create ends the solve with Result false and no
            // definition output. Because of short-circuiting, Create is tested only after the
            // other required inputs have been read.
            if (!DA.GetData(0, ref name) ||
                !DA.GetDataList(1, objects) ||
                !DA.GetData(3, ref insertionPoint) ||
                !DA.GetData(4, ref create) ||
                !create)
            {
                DA.SetData(1, false);
                return;
            }

            DA.GetDataList(2, attributes); // optional

            var doc = RhinoDoc.ActiveDoc;
            var geoList = new List<GeometryBase>();

            for (int i = 0; i < objects.Count; i++)
            {
                var goo = objects[i];

                // Check if it's a Grasshopper wrapper
                var ghInst = goo as BlocknRoll.GH_Instance;
                if (ghInst != null)
                {
                    // A virtual instance is nested by its definition Id and transform, so the new
                    // block refers to that definition instead of holding its geometry.
                    var irg = new InstanceReferenceGeometry(ghInst.Value.Id, ghInst.Transform);
                    geoList.Add(irg);
                    continue;
                }

                // Try to extract actual GeometryBase
                GeometryBase ghGeo;
                // CastTo succeeds only for items that convert to GeometryBase. Duplicate then
                // gives the definition its own geometry object, separate from the one Grasshopper
                // holds.
                if (goo.CastTo(out ghGeo))
                {
                    geoList.Add(ghGeo.Duplicate());
                }
                else
                {
                    // A single item that cannot be converted aborts the whole solve before
                    // anything is added to the table.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid object input, neither geometry nor block instance.");
                    DA.SetData(1, false);
                    return;
                }
            }

            // When attributes are supplied, the overload that also takes the attribute list is
            // called. Otherwise the shorter overload is used with the same name, description,
            // point and geometry.
            if (attributes.Count > 0)
            {
                int idx = doc.InstanceDefinitions.Add(
                    name,
                    "Created by Grasshopper",
                    insertionPoint,
                    geoList,
                    attributes
                );

                // A negative index means Add did not create the definition. In that case the
                // definition output is set to null and Result is false.
                if (idx >= 0)
                {
                    var def = doc.InstanceDefinitions[idx];
                    DA.SetData(0, def);
                    DA.SetData(1, true);
                }
                else
                {
                    DA.SetData(0, null);
                    DA.SetData(1, false);
                }
            }
            else
            {
                int index = doc.InstanceDefinitions.Add(
                    name,
                    "Created by Grasshopper",
                    insertionPoint,
                    geoList
                );
                // This is the same index check as the attribute branch: zero or more fetches the
                // stored definition, and a negative value reports failure.
                if (index >= 0)
                {
                    InstanceDefinition idef = doc.InstanceDefinitions[index];
                    DA.SetData(0, idef);
                    DA.SetData(1, true);
                }
                else
                {
                    DA.SetData(0, null);
                    DA.SetData(1, false);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.AddBlockDefinition.ToBitmap();
        public override Guid ComponentGuid => new Guid("FCCB84D7-34F8-4AED-B4A5-7D983A022319");
    }
}
