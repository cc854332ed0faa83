/*
 * Records every boolean the component receives across solves and detects rising edges. Two fields
 * persist between solves: lastValue holds the previous input and booleanHistory accumulates all
 * inputs in arrival order. Each solve compares the new value with lastValue before overwriting it.
 * It then appends the value to the history and outputs the full history plus the edge flag.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using BlocknRoll.Properties;

namespace BlocknRoll
{
    public class SavedBooleanComponent : GH_Component
    {
        /// <summary>
        /// Starts as false, so a true on the very first solve counts as a rising edge.
        /// </summary>
        private bool lastValue;
        /// <summary>
        /// This class only appends to the list, so it grows by one entry for each solve that
        /// receives an input, for as long as this component object exists.
        /// </summary>
        private List<bool> booleanHistory = new List<bool>();

        public SavedBooleanComponent() : base(
            "Saved Boolean",          // Nom
            "SavedBool",              // Nom court
            "Saves the history of boolean values and outputs the list", // Description
            "BlocknRoll",             // Catégorie
            "Util")                   // Sous-catégorie
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Add input parameter
            pManager.AddBooleanParameter("Boolean", "B", "Input boolean value", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Add output parameter
            pManager.AddBooleanParameter("Saved Boolean", "Sb", "List of saved boolean values", GH_ParamAccess.list);
            pManager.AddBooleanParameter("First True", "Ft", "True when a true value follows a false value", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Retrieve input parameter
            bool input = false;
            // Returning here leaves lastValue and the history untouched, so a missing input is not
            // recorded as false.
            if (!DA.GetData(0, ref input))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No boolean input provided.");
                return;
            }

            // For inputs false, true, true, false, true over five solves, this flag comes out
            // false, true, false, false, true.
            bool firstTrueDetected = false;

            // Detect a change from false to true
            if (!lastValue && input)
            {
                firstTrueDetected = true;
            }
            
            // This must come after the comparison; updating first would make the comparison see
            // the current input as the previous one and never report an edge.
            lastValue = input;

            // Append the boolean value to the history
            booleanHistory.Add(input);

            // Set the output as a list of all saved booleans
            DA.SetDataList(0, booleanHistory);
            DA.SetData(1, firstTrueDetected);
        }

        protected override System.Drawing.Bitmap Icon => Resource1.SavedBooleanComponent.ToBitmap();

        public override Guid ComponentGuid => new Guid("63CDE438-F3A2-4126-9A46-6D04A60CCEF1");
    }
}
