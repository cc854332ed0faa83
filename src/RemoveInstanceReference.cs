/*
 * Works like the geometry variant but keeps only block instances. Each GUID string that parses and
 * refers to an instance object in the active document becomes a GH_Instance, built from that
 * instance's definition and placement transform. The object's attributes are duplicated into a
 * parallel list, so index i in both outputs describes the same source instance. Plain geometry,
 * malformed strings and unknown GUIDs are dropped without a message.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino;
using BlocknRoll.Properties;
using Grasshopper.Kernel.Types;

namespace BlocknRoll
{
    public class RemoveInstanceReference : GH_Component
    {
        public RemoveInstanceReference() : base("RemoveInstanceReference", "XIref",
            "Transforms referenced Rhino Geometries into virtual Grasshopper objects",
            "BlocknRoll", "Blocks") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Referenced GUIDs", "G", "List of GUIDs referencing Rhino objects", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("VirtualInstance", "VI", "Virtual objects (geometry or instances)", GH_ParamAccess.list);
            pManager.AddGenericParameter("Attributes", "A", "Attributes of the original objects", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> guidStrings = new List<string>();
            DA.GetDataList(0, guidStrings);

            // Typed as IGH_Goo rather than geometry because each item wraps a definition plus a
            // transform instead of holding duplicated geometry.
            List<IGH_Goo> geometries = new List<IGH_Goo>();
            List<ObjectAttributes> attributesList = new List<ObjectAttributes>();

            foreach (string guidStr in guidStrings)
            {
                if (Guid.TryParse(guidStr, out Guid guid))
                {
                    RhinoObject rhinoObj = RhinoDoc.ActiveDoc.Objects.Find(guid);
                    // The type pattern also rejects null, so a GUID that Find cannot resolve falls
                    // through here just like a non-instance object.
                    if (rhinoObj is InstanceObject instanceObj)
                    {
                        InstanceDefinition idef = instanceObj.InstanceDefinition;
                        // The instance transform carries the block from definition space to its
                        // placement in the model; passing it on keeps the virtual instance at the
                        // same position, rotation and scale as the referenced one.
                        Transform xform = instanceObj.InstanceXform;

                        // Encapsuler l'instance dans le composant GH_Instance
                        var ghInstance = new GH_Instance(idef, xform);

                        // Ajouter les objets au résultat
                        geometries.Add(ghInstance);
                        // Attributes are added only inside this branch, which keeps the two output
                        // lists the same length and aligned item by item.
                        attributesList.Add(rhinoObj.Attributes.Duplicate());
                    }
                }
            }

            DA.SetDataList(0, geometries);
            DA.SetDataList(1, attributesList);
        }

        protected override System.Drawing.Bitmap Icon => Resource1.RemoveInstanceReference.ToBitmap();
        public override Guid ComponentGuid => new Guid("ACDBB607-DCCC-4227-BCB9-CBAC2DA476F6");
    }
}
