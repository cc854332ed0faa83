/*
 * Collects every block instance in the active Rhino document, including locked and hidden ones,
 * when Update is true, and outputs them with the name of each one's definition. The two output
 * lists share indices, so a definition used three times appears three times among the names.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using BlocknRoll.Properties;

namespace BlocknRoll
{
    public class QueryInstances : GH_Component
    {
        public QueryInstances()
            : base("GetBlocsInstances", "QueryInst", "Return all instanceObjects in the model", "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Update", "U", "Trigger to update and output block instance data", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Block Names", "N", "Names of the block definitions", GH_ParamAccess.list);
            pManager.AddGenericParameter("Instances", "I", "All block instances in the model", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool update = false;
            // Update has no default, so an unconnected input fails to read and raises an error.
            if (!DA.GetData(0, ref update))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to get update flag.");
                return;
            }

            if (!update) return;

            RhinoDoc doc = RhinoDoc.ActiveDoc;

            // Locked and hidden objects are enumerated along with normal ones, while lights and
            // grips are left out.
            var enumeratorSettings = new ObjectEnumeratorSettings()
            {
                IncludeLights = false,
                IncludeGrips = false,
                NormalObjects = true,
                LockedObjects = true,
                HiddenObjects = true
            };

            var instanceObjects = new List<InstanceObject>();
            var blockNames = new List<string>();

            foreach (var rhObj in doc.Objects.GetObjectList(enumeratorSettings))
            {
                // ObjectType screens for block references; the as cast then yields the
                // InstanceObject whose definition supplies the name.
                if (rhObj.ObjectType == ObjectType.InstanceReference)
                {
                    var instanceObj = rhObj as InstanceObject;
                    if (instanceObj != null)
                    {
                        instanceObjects.Add(instanceObj);
                        // The name comes from the instance's definition, not from the object's own
                        // name.
                        blockNames.Add(instanceObj.InstanceDefinition.Name);
                    }
                }
            }

            DA.SetDataList(0, blockNames);
            DA.SetDataList(1, instanceObjects);
        }

        protected override System.Drawing.Bitmap Icon => Resource1.QueryInstances.ToBitmap();

        public override Guid ComponentGuid => new Guid("CB8A8958-7185-498B-9C85-FD717338A678");
    }
}
