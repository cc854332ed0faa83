/*
 * Reads a Rhino block instance and outputs its definition, the definition's name, the instance
 * transform and the instance Id. The input is unwrapped through IGH_Goo.ScriptVariable and must
 * yield an InstanceObject. Anything else raises an error. An instance whose definition is null
 * gets a warning, and all four outputs are set to null.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;

namespace BlocknRoll
{
    public class BlockInstance : GH_Component
    {
        public BlockInstance()
          : base("BlockInstance", "Binst",
              "Description",
              "BlocknRoll", "Blocks")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Instance", "I", "Block instance to retrieve definition from", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Definition", "D", "Definition of the block instance", GH_ParamAccess.item);
            pManager.AddTextParameter("Definition Name", "N", "Name of the block instance definition", GH_ParamAccess.item);
            pManager.AddTransformParameter("Instance Transform", "T", "Transform of the block instance", GH_ParamAccess.item);
            pManager.AddTextParameter("Instance ID", "Id", "GUID of the block instance", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object inputGeometry = null;
            // The input is optional, so an unconnected input ends the solve silently.
            if (!DA.GetData(0, ref inputGeometry)) return;

            IGH_Goo goo = inputGeometry as IGH_Goo;
            if (goo == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid geometry.");
                return;
            }

            // The pattern match checks the type and binds it in one step. Only an InstanceObject
            // passes; any other value falls to the error branch.
            if (goo.ScriptVariable() is InstanceObject instance)
            {
                var definition = instance.InstanceDefinition;
                if (definition == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Instance has no definition or is deleted.");
                    // All four outputs are set to null together, so they stay aligned.
                    DA.SetData(0, null);
                    DA.SetData(1, null);
                    DA.SetData(2, null);
                    DA.SetData(3, null);
                    return;
                }

                DA.SetData(0, definition);
                DA.SetData(1, definition.Name);
                // InstanceXform is the transform that places the definition's geometry at this
                // instance.
                DA.SetData(2, instance.InstanceXform);
                DA.SetData(3, instance.Id);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not an InstanceObject.");
            }
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.BlockInstance.ToBitmap();
        public override Guid ComponentGuid => new Guid("613B03CD-D07D-4610-AB45-A2C5CD4F64D1");
    }
}
