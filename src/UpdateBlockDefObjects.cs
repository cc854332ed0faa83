/*
 * Replaces the geometry of an existing Rhino block definition with a new list of objects when
 * triggered. SolveInstance reads the definition, the objects and the trigger, then extracts an
 * InstanceDefinition from the first input. Each input object becomes either a nested block
 * reference or a copy of its geometry. Only after every object converts does it call
 * ModifyGeometry on the active document. Updated reports whether that call succeeded, and the
 * definition itself is passed on when it does.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Drawing;
using System.Linq;

namespace BlocknRoll
{
    public class UpdateBlockDefObjects : GH_Component
    {
        public UpdateBlockDefObjects() : base("UpdateBlockDefObjects", "UpdateBDobjects", "Update a block definition with new geometries", "BlocknRoll", "Blocks") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Block Definition", "D", "Block definition to update", GH_ParamAccess.item);
            pManager.AddGenericParameter("New Objects", "O", "List of new objects to add to the block definition", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Update", "U", "Trigger to update the block definition", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Updated", "U", "True if the block definition was successfully updated", GH_ParamAccess.item);
            pManager.AddGenericParameter("Updated Block Definition", "uD", "The updated block definition if successful", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> gooObjList = new List<IGH_Goo>();
            object blockDefInput = null;
            bool trigger = false;

            // If any input is missing, Updated is set to false and nothing in the document
            // changes.
            if (!DA.GetData(0, ref blockDefInput) || !DA.GetDataList(1, gooObjList) || !DA.GetData(2, ref trigger))
            {
                DA.SetData(0, false);
                return;
            }

            if (!trigger)
            {
                DA.SetData(0, false);
                return;
            }

            // ScriptVariable unwraps the Grasshopper value. The as-casts give null if either the
            // input is not goo or the wrapped value is not an InstanceDefinition.
            var blockDef = (blockDefInput as IGH_Goo)?.ScriptVariable() as InstanceDefinition;
            if (blockDef == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid InstanceDefinition.");
                return;
            }

            // A definition that has been deleted from the document is rejected before any geometry
            // is built.
            if (blockDef == null || blockDef.IsDeleted)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid or deleted block definition provided.");
                DA.SetData(0, false);
                return;
            }

            var rhinoDoc = Rhino.RhinoDoc.ActiveDoc;
            var objects = new List<GeometryBase>();

            for (int i = 0; i < gooObjList.Count; i++)
            {
                var gooObj = gooObjList[i];


                // Attempt to cast to GH_Instance
                if (gooObj is GH_Instance blockInstanceGoo)
                {
                    // Add block instance
                    var blockInstance = new InstanceReferenceGeometry(blockInstanceGoo.Value.Id, blockInstanceGoo.Transform);
                    // The reference is built from blockInstanceGoo.Value.Id and the instance's
                    // Transform, so the new content nests that block at that placement.
                    objects.Add(blockInstance);
                }
                else
                {
                    // Attempt to cast to GeometryBase
                    if (gooObj.CastTo(out GeometryBase geometryObject))
                    {
                        // The copy is stored, not the input object itself, so the definition does
                        // not share the geometry held by upstream components.
                        objects.Add(geometryObject.Duplicate());
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid object input, neither geometry nor block instance.");
                        DA.SetData(0, false);
                        // One object that fails to convert stops the whole update before
                        // ModifyGeometry runs, so the definition keeps its old content.
                        return;
                    }
                }
            }
            
            // Attempt to modify geometry
            if (rhinoDoc.InstanceDefinitions.ModifyGeometry(blockDef.Index, objects))
            {
                DA.SetData(0, true);
                DA.SetData(1, blockDef);
                return;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to update block definition with new geometries.");
                DA.SetData(0, false);
                return;
            }
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.UpdateBlockDefObjects.ToBitmap();
        public override Guid ComponentGuid => new Guid("BB646B16-A6D6-4C6D-B69F-7A6C9D0202D9");
    }
}
