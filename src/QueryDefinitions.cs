/*
 * Lists the block definitions of the active Rhino document, with their names, whenever Update is
 * true. Names and definitions are output as two lists aligned by index.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using BlocknRoll.Properties;

namespace BlocknRoll
{
    public class QueryDefinitions : GH_Component
    {
        public QueryDefinitions()
            : base("GetBlocsDefinition", "QueryDef", "Return all instanceObjects in the model", "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Update", "U", "Trigger to update and output block instance data", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Block Names", "N", "Names of the block definitions", GH_ParamAccess.list);
            pManager.AddGenericParameter("Definitions", "D", "All block definitions in the model", GH_ParamAccess.list);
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

            // With Update false nothing is set, so both outputs stay empty for this solve.
            if (!update) return;

            var doc = Rhino.RhinoDoc.ActiveDoc;
            var instanceDefinitions = new List<InstanceDefinition>();
            var blockNames = new List<string>();

            // Scan all block definitions
            foreach (var definition in doc.InstanceDefinitions)
            {
                // The definition table can hold entries marked deleted. Skipping them keeps
                // deleted blocks out of both lists and keeps the lists aligned.
                if (!definition.IsDeleted)
                {
                    instanceDefinitions.Add(definition);
                    blockNames.Add(definition.Name);
                }
            }

            // Output the block names and definitions
            DA.SetDataList(0, blockNames);
            DA.SetDataList(1, instanceDefinitions);
        }



        protected override System.Drawing.Bitmap Icon => Resource1.QueryDefinitions.ToBitmap();

        public override Guid ComponentGuid => new Guid("7C5A46DE-01D8-4E8E-B1B8-4F878DEC5C4D");
    }
}
