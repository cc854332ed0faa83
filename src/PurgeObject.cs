/*
 * Removes a Rhino object, found by id, from the active document, either as a regular delete or as
 * a permanent purge. Before a regular delete it keeps a copy of what is removed: a GH_Instance for
 * block instances, or duplicated geometry otherwise. It outputs that copy along with whether the
 * removal succeeded. When purging, no copy is made and the first output is null.
 */
using Grasshopper.Kernel;

using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;

using System;

namespace BlocknRoll
{
    public class PurgeObject : GH_Component
    {
        public PurgeObject()
            : base("PurgeObject", "DelPurge", "Deletes an object from the Rhino document or purges it permanently.", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object ID", "O", "GUID of the object to delete", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Purge", "P", "If true, purges the object permanently", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Virtual Object", "V", "The virtual geometry of the deleted object (if not purged)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Deleted", "R", "Returns true if the object was deleted", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Guid objectId = Guid.Empty;
            bool purge = false;

            // Récupérer les entrées de GH
            if (!DA.GetData(0, ref objectId))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No object selected.");
                DA.SetData(1, false);
                return;
            }
            // Purge is optional; if it cannot be read it stays false and a regular delete is done.
            DA.GetData(1, ref purge);

            var doc = Rhino.RhinoDoc.ActiveDoc;
            RhinoObject rhinoObject = doc.Objects.FindId(objectId);

            // An id with no matching object in the document stops here with Deleted false.
            if (rhinoObject == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Object not found.");
                DA.SetData(1, false);
                return;
            }

            // Stocker une copie du geometry AVANT suppression (ou une définition virtuelle si c'est un block)
            IGH_Goo virtualObject = null;
            if (!purge)
            {
                // Vérifier si c'est un InstanceObject (block)
                if (rhinoObject is InstanceObject instanceObject)
                {
                    // A block instance is kept as its definition plus its placement transform
                    // rather than as geometry, so the copy still refers to the definition.
                    var instanceDef = instanceObject.InstanceDefinition;  // Définition de l'objet bloc
                    var instanceXform = instanceObject.InstanceXform; // Transformation

                    // Créer un GH_Instance
                    virtualObject = new GH_Instance(instanceDef, instanceXform);
                }
                else
                {
                    // Pour les objets standards, cloner la géométrie
                    var geometryCopy = rhinoObject.Geometry?.Duplicate();
                    // The null-conditional covers an object without geometry. A failed copy stops
                    // the solve before anything is removed, so the object stays in the document.
                    if (geometryCopy == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to duplicate geometry.");
                        DA.SetData(1, false);
                        return;
                    }

                    // Convertir en IGH_Goo
                    virtualObject = GH_Convert.ToGeometricGoo(geometryCopy);
                }
            }

            // Suppression de l'objet
            // Delete keeps the object for undo; Purge removes it for good.
            bool success = purge ? doc.Objects.Purge(rhinoObject) : doc.Objects.Delete(objectId, false);

            // Définir les sorties
            DA.SetData(0, virtualObject);  // Définition virtuelle ou géométrie
            // Deleted carries the return value of Delete or Purge.
            DA.SetData(1, success);
        }
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("671B3877-8FBA-4592-B987-0B8A042B6361");
    }
}
