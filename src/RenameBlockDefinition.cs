/*
 * Renames a block definition in the active Rhino document when the GO input is true. SolveInstance
 * unwraps the definition from the generic input and requires a non-empty name. While GO is off it
 * stops with Success false. It then rejects a name held by a different definition and skips the
 * call when the name is unchanged. Otherwise it calls Modify with the existing description and
 * reports the result through the message and Success outputs.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Grasshopper.Kernel.Types;

namespace BlocknRoll
{
    public class RenameBlockDefinition : GH_Component
    {
        public RenameBlockDefinition() : base("Rename Block", "RenameBlock", "Renames an existing block definition in Rhino.", "BlocknRoll", "Blocks") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Definition", "D", "Block definition to retrieve data from", GH_ParamAccess.item);
            pManager.AddTextParameter("New Name", "N", "New name for the block", GH_ParamAccess.item);
            pManager.AddBooleanParameter("GO", "GO", "Trigger the renaming process", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Updated Block", "U", "Status message", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Success", "S", "Returns true if renaming was successful", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object blockInput = null;
            if (!DA.GetData(0, ref blockInput)) return;

            InstanceDefinition instanceDef;
            // The generic input is unwrapped through ScriptVariable, so any goo whose script value
            // is an InstanceDefinition is accepted; anything else stops the solve with an error
            // and leaves both outputs unset.
            if (blockInput is IGH_Goo goo && goo.ScriptVariable() is InstanceDefinition valideInstanceDef)
            {
                instanceDef = valideInstanceDef;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid InstanceDefinition.");
                return;
            }

            string newName = "";
            bool go = false;
            // A missing or empty name leaves both outputs unset, unlike the GO check below, which
            // writes Success false explicitly.
            if (!DA.GetData(1, ref newName) || string.IsNullOrEmpty(newName))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No valid new name provided.");
                return;
            }

            // A missing GO value is treated the same as false, so the document is not touched
            // until a true value arrives.
            if (!DA.GetData(2, ref go) || !go)
            {
                DA.SetData(1, false); // Output "Success" set to false explicitly
                return;
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No active Rhino document found.");
                DA.SetData(1, false);
                return;
            }

            // Vérifie si le nom existe déjà dans le document
            var existingDef = doc.InstanceDefinitions.Find(newName);
            // Refusing a name that another definition already takes keeps definition names unique
            // in the document.
            if (existingDef != null && existingDef.Index != instanceDef.Index)
            {
                // Only the message and Success outputs change here; the definition keeps its old
                // name.
                DA.SetData(0, $"A block with the name '{newName}' already exists.");
                DA.SetData(1, false);
                return;
            }
            
            // When Find returns this same definition, as it does when the new name equals the
            // current one, the index comparison above lets it through, so this branch reports an
            // identical name instead of a conflict.
            if (instanceDef.Name != newName)
            {
                // The current description is passed back unchanged so that only the name differs;
                // a false return from Modify is reported as failure with Success false.
                if (doc.InstanceDefinitions.Modify(instanceDef.Index, newName, instanceDef.Description, true))
                {
                    DA.SetData(0, $"Block renamed to: {newName}");
                    DA.SetData(1, true);
                }
                else
                {
                    DA.SetData(0, "Failed to rename block.");
                    DA.SetData(1, false);
                }
            }
            else
            {
                DA.SetData(0, "The new name is identical to the old one.");
                DA.SetData(1, false);
            }
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("02906066-C910-4A2B-8308-BCA355DE2524");
    }
}
