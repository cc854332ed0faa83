/*
 * Deconstructs a Rhino block definition into its member objects, its name, its Id and the Ids of
 * its members. The input is read as an untyped object and unwrapped through
 * IGH_Goo.ScriptVariable, so anything whose script value is an InstanceDefinition is accepted. Any
 * other input raises an error and leaves every output unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;

namespace BlocknRoll
{
    public class BlockDefinition : GH_Component
    {
        public BlockDefinition()
          : base("BlockDefinition", "BlockDef",
              "Deconstruct Block definition",
              "BlocknRoll", "Blocks")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Definition", "D", "Block definition to retrieve data from", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Objects", "O", "Objects contained in the block definition", GH_ParamAccess.list);
            pManager.AddTextParameter("Block Name", "N", "Name of the block definition", GH_ParamAccess.item);
            pManager.AddTextParameter("Block Definition ID", "Id", "GUID of the block definition", GH_ParamAccess.item);
            pManager.AddTextParameter("Objects ID", "OId", "GUID of the contained objects", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object instanceDefinitionInput = null;

            // The input is optional, so when nothing is connected the solve ends quietly with
            // empty outputs.
            if (!DA.GetData(0, ref instanceDefinitionInput))
                return;

            // Try to extract InstanceDefinition from the input
            IGH_Goo goo = instanceDefinitionInput as IGH_Goo;
            InstanceDefinition instanceDefinition = null;

            if (goo != null)
                instanceDefinition = goo.ScriptVariable() as InstanceDefinition;

            if (instanceDefinition == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid InstanceDefinition.");
                return;
            }

            // Extract useful info
            var objectList = new List<RhinoObject>();
            // Ids are taken straight from the definition, while the loop below drops null objects.
            // If GetObjects yields any nulls, the Ids list and the objects list differ in length
            // and no longer line up by index.
            Guid[] objectIds = instanceDefinition.GetObjectIds();

            foreach (RhinoObject obj in instanceDefinition.GetObjects())
            {
                if (obj != null)
                    objectList.Add(obj);
            }

            // Output data
            DA.SetDataList(0, objectList);
            DA.SetData(1, instanceDefinition.Name);
            DA.SetData(2, instanceDefinition.Id);
            // Each Guid is turned into a string to match the text parameter registered at output
            // index 3.
            DA.SetDataList(3, objectIds.Select(guid => guid.ToString()));
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.BlockDefinition.ToBitmap();
        public override Guid ComponentGuid => new Guid("20EA536A-8376-4041-835B-F415474C710D");
    }
}
