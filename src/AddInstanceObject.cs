/*
 * Bakes virtual block instances into the active Rhino document as instance objects once Create is
 * true. Each GH_Instance supplies a definition and a transform. Attributes are chosen per instance
 * from the optional list according to its length. The object table adds each object, which is then
 * found again by Id so the output holds InstanceObject references. An attribute count mismatch or
 * a failed add stops the solve with Result false.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class AddInstanceObject : GH_Component
    {
        public AddInstanceObject()
          : base("AddInstanceObject", "AddInst",
              "Bake virtual instance in Rhino",
              "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Virtual Instances", "VI", "List of virtual instances to be baked", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "A", "Attributes to apply to each instance", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager.AddBooleanParameter("Create", "C", "Control whether to create the instances", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Instance Objects", "I", "The created instance objects in Rhino", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "R", "True if the operation was successful", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<BlocknRoll.GH_Instance> virtualInstances = new List<BlocknRoll.GH_Instance>();
            List<ObjectAttributes> attributes = new List<ObjectAttributes>();
            bool create = false;

            // If either the instance list or the Create toggle is missing, the solve reports
            // failure before the optional attributes are read.
            if (!DA.GetDataList(0, virtualInstances) || !DA.GetData(2, ref create))
            {
                DA.SetData(1, false);
                return;
            }
            DA.GetDataList(1, attributes); // optional

            // An empty instance list counts as a failure rather than as an empty success.
            if (!create || virtualInstances.Count == 0)
            {
                DA.SetData(1, false);
                return;
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            List<InstanceObject> createdInstances = new List<InstanceObject>();

            // Attribute rule: zero items gives each instance the document's default attributes,
            // and one item is shared by all instances. A count equal to the instance count pairs
            // them by index. For example, 3 instances with 2 attributes falls to the mismatch
            // error.
            bool useShared = (attributes.Count == 1);
            bool useDefault = (attributes.Count == 0);

            for (int i = 0; i < virtualInstances.Count; i++)
            {
                var instance = virtualInstances[i];
                InstanceDefinition definition = instance.Value;   // Rhino.DocObjects.InstanceDefinition

                Transform xform = instance.Transform;

                ObjectAttributes attr;
                if (useDefault)
                    attr = doc.CreateDefaultAttributes();
                else if (useShared)
                    attr = attributes[0];
                else if (attributes.Count == virtualInstances.Count)
                    attr = attributes[i];
                else
                {
                    // The attribute count is fixed, so a mismatch is found on the first instance,
                    // before any object has been added.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Mismatched number of instances and attributes.");
                    DA.SetData(1, false);
                    return;
                }

                // Add the correct instance object (by definition + transform + attributes)
                Guid instanceObjId = doc.Objects.AddInstanceObject(definition.Index, xform, attr);
                if (instanceObjId != Guid.Empty)
                {
                    // The new object is looked up by Id to get an InstanceObject for the output.
                    // If the lookup gives null or another type, the object stays in the document
                    // but is not listed.
                    var instanceObject = doc.Objects.Find(instanceObjId) as InstanceObject;
                    if (instanceObject != null)
                        createdInstances.Add(instanceObject);
                }
                else
                {
                    // Objects added in earlier passes of this loop remain in the document even
                    // though the output list is cleared here.
                    DA.SetDataList(0, null);
                    DA.SetData(1, false);
                    return;
                }
            }

            // Output
            DA.SetDataList(0, createdInstances);
            DA.SetData(1, true);
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.AddInstanceObject.ToBitmap();
        public override Guid ComponentGuid => new Guid("89D3B042-DA38-46BE-94CF-27EEF7CD594A");
    }
}
