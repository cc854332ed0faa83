/*
 * Applies chosen fields of one ObjectAttributes value to every object that makes up a block
 * definition, when GO is true. Both inputs arrive as Grasshopper goo and are unwrapped with
 * ScriptVariable into an InstanceDefinition and an ObjectAttributes. Each member object is then
 * looked up in the active document, and its attributes are duplicated, patched and written back
 * through the object table. Success is true when at least one object was modified.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class ModifyBlockObjectsAttributes : GH_Component
    {
        public ModifyBlockObjectsAttributes()
            : base("Modify Block Objects Attributes", "ModBlockAttrs", "Modifies the attributes of objects inside a block definition.", "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Definition", "D", "Block definition to modify objects inside", GH_ParamAccess.item);
            pManager.AddGenericParameter("Attributes", "A", "Attributes to apply to objects inside the block", GH_ParamAccess.item);
            pManager.AddBooleanParameter("GO", "GO", "Trigger the attribute modification", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Success", "R", "Returns true if attributes were updated", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object blockDefinition = null;
            object attributesToApply = null; // Accepter n'importe quel type d'objet pour obtenir l'instance
            bool trigger = false;

            // A missing definition ends the solve quietly, with no warning and no output set.
            if (!DA.GetData(0, ref blockDefinition))
            {
                return;
            }

            if (!DA.GetData(1, ref attributesToApply))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No attributes provided.");
                return;
            }

            if (!DA.GetData(2, ref trigger) || !trigger)
            {
                DA.SetData(0, false);
                return;
            }

            // ScriptVariable unwraps the goo into its underlying Rhino value; anything other than
            // an InstanceDefinition is rejected here.
            if (!(blockDefinition is Grasshopper.Kernel.Types.IGH_Goo blockDefGoo) ||
                !(blockDefGoo.ScriptVariable() is InstanceDefinition instanceDef))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid InstanceDefinition.");
                DA.SetData(0, false);
                return;
            }

            Grasshopper.Kernel.Types.IGH_Goo attributesGoo = attributesToApply as Grasshopper.Kernel.Types.IGH_Goo;
            if (attributesGoo == null || !(attributesGoo.ScriptVariable() is ObjectAttributes objectAttributes))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid ObjectAttributes.");
                DA.SetData(0, false);
                return;
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No active Rhino document.");
                DA.SetData(0, false);
                return;
            }

            int modifiedCount = 0;
            // GetObjectIds lists the definition's member objects; an id that FindId cannot resolve
            // in the active document is skipped.
            foreach (Guid objectId in instanceDef.GetObjectIds())
            {
                RhinoObject rhinoObject = doc.Objects.FindId(objectId);
                if (rhinoObject != null)
                {
                    // Working on a duplicate leaves the live attributes untouched until
                    // ModifyAttributes replaces them in one step.
                    ObjectAttributes newAttributes = rhinoObject.Attributes.Duplicate();

                    // Appliquer les attributs définis
                    newAttributes.Name = objectAttributes.Name ?? newAttributes.Name;
                    // A negative source layer index leaves the member on its current layer; zero
                    // and above are copied.
                    newAttributes.LayerIndex = objectAttributes.LayerIndex >= 0 ? objectAttributes.LayerIndex : newAttributes.LayerIndex;

                    // Color is copied only when the source takes its color from the object.
                    // Otherwise each member keeps both its own color and its own color source.
                    if (objectAttributes.ColorSource == ObjectColorSource.ColorFromObject)
                    {
                        newAttributes.ObjectColor = objectAttributes.ObjectColor;
                        newAttributes.ColorSource = ObjectColorSource.ColorFromObject;
                    }

                    if (!string.IsNullOrEmpty(objectAttributes.Url))
                    {
                        newAttributes.Url = objectAttributes.Url;
                    }

                    // Every source user string is set on the member, overwriting same-named keys
                    // and keeping the rest.
                    var userStrings = objectAttributes.GetUserStrings();
                    foreach (string key in userStrings.AllKeys)
                    {
                        string newValue = objectAttributes.GetUserString(key);
                        newAttributes.SetUserString(key, newValue);
                    }

                    // The true argument asks for a quiet change; only calls that report success
                    // are counted.
                    if (doc.Objects.ModifyAttributes(rhinoObject, newAttributes, true))
                    {
                        modifiedCount++;
                    }
                }
            }

            // For example, with four members of which one is updated, Success is true. It is false
            // only when none succeed.
            if (modifiedCount > 0)
            {
                DA.SetData(0, true);
            }
            else
            {
                DA.SetData(0, false);
            }
        }



        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("EEB413F5-14AA-48BE-9182-4E41B5AE4C55");
    }
}
