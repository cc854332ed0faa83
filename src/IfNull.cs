/*
 * Component that outputs true when its tree input can't be read, or when it holds only items with
 * no underlying value, and false as soon as one item has a value. It scans branches in path order
 * and stops at the first item with a value, so the cost depends on how early real data appears.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;



namespace BlocknRoll
{
    public class IfNull : GH_Component
    {
        public IfNull()
          : base("IfNull", "Ifnull", "Checks if all input data is null or if no data is provided\"", "BlocknRoll", "Util") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Input data to check for null values", GH_ParamAccess.tree);
            // Optional lets the component solve with nothing connected instead of flagging missing
            // input.
            pManager[0].Optional = true; // Indicate that this input is optional
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Null", "N", "True if all input data is null or no data is provided", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> data;

            // Retrieve input data as a data tree
            if (!DA.GetDataTree(0, out data))
            {
                // If no data was provided, consider it as null
                DA.SetData(0, true);
                return;
            }

            bool isEverythingNull = true;

            // Traverse through each branch and check if all data in the branch is null
            foreach (var path in data.Paths)
            {
                System.Collections.IList branch = data.get_Branch(path);
                // A null branch is treated as containing no data.
                if (branch == null)
                    continue;

                foreach (object obj in branch)
                {
                    // An item counts as data only when it is goo whose ScriptVariable is non-null;
                    // null entries and non-goo objects are skipped because the cast yields null.
                    if (obj != null && (obj as IGH_Goo)?.ScriptVariable() != null)
                    {
                        isEverythingNull = false;
                        break;
                    }
                }

                // The inner break leaves only the branch loop, so this check is needed to stop the
                // path loop too.
                if (!isEverythingNull)
                    break;
            }

            // A tree with no paths, or one in which every item is empty, keeps the initial true.
            DA.SetData(0, isEverythingNull);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("7FDF4B62-7CAD-4F38-87B9-BAA134999BC6");
    }
}
