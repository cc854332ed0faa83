/*
 * Runs a command-line prompt in Rhino where the user picks one entry from each of up to six named
 * text lists, and returns the picked positions. SolveInstance reads the lists and names, registers
 * each non-empty list as a list option on one GetOption, then loops on Get until the user ends or
 * cancels the prompt. Each time an option is picked, its current list position is stored in the
 * matching slot. All six indices and the Cancelled flag are written together at the end. When
 * OnOff is false, the prompt is skipped and only Cancelled is set.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using System.Linq;
using System.Drawing;

namespace BlocknRoll
{
    public class CustomOptionX5 : GH_Component
    {
        public CustomOptionX5() : base("CustomOptionX5", "CustomOp", "Allows user to select options from lists", "BlocknRoll", "Util") { }

        /// <summary>
        /// Inputs come in list/name pairs at indices 0–11, with the OnOff toggle at 12.
        /// SolveInstance reads them by these numbers, so inserting or reordering a parameter shifts
        /// every index it uses.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("List 1", "L1", "First list of options", GH_ParamAccess.list);
            pManager.AddTextParameter("Name 1", "N1", "Name of the first list", GH_ParamAccess.item);

            pManager.AddTextParameter("List 2", "L2", "Second list of options", GH_ParamAccess.list);
            // Only the first pair is required. Pairs 2–6 are optional and may be left unconnected.
            pManager[2].Optional = true;
            pManager.AddTextParameter("Name 2", "N2", "Name of the second list", GH_ParamAccess.item);
            pManager[3].Optional = true;

            pManager.AddTextParameter("List 3", "L3", "Third list of options", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager.AddTextParameter("Name 3", "N3", "Name of the third list", GH_ParamAccess.item);
            pManager[5].Optional = true;

            pManager.AddTextParameter("List 4", "L4", "Third list of options", GH_ParamAccess.list);
            pManager[6].Optional = true;
            pManager.AddTextParameter("Name 4", "N4", "Name of the third list", GH_ParamAccess.item);
            pManager[7].Optional = true;

            pManager.AddTextParameter("List 5", "L5", "Third list of options", GH_ParamAccess.list);
            pManager[8].Optional = true;
            pManager.AddTextParameter("Name 5", "N5", "Name of the third list", GH_ParamAccess.item);
            pManager[9].Optional = true;

            pManager.AddTextParameter("List 6", "L6", "Third list of options", GH_ParamAccess.list);
            pManager[10].Optional = true;
            pManager.AddTextParameter("Name 6", "N6", "Name of the third list", GH_ParamAccess.item);
            pManager[11].Optional = true;

            pManager.AddBooleanParameter("OnOff", "O", "Enable or disable the option selection", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs 0–5 hold the picked positions for lists 1–6, and output 6 holds the
            // Cancelled flag. SolveInstance writes them by these numbers.
            pManager.AddIntegerParameter("Index 1", "I1", "Index of the selected option from List 1", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 2", "I2", "Index of the selected option from List 2", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 3", "I3", "Index of the selected option from List 3", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 4", "I4", "Index of the selected option from List 4", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 5", "I5", "Index of the selected option from List 5", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 6", "I6", "Index of the selected option from List 6", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Cancelled", "C", "True if the operation was cancelled", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Retrieve inputs
            List<string> stringList1 = new List<string>();
            string name1 = "";

            List<string> stringList2 = new List<string>();
            string name2 = "";

            List<string> stringList3 = new List<string>();
            string name3 = "";

            List<string> stringList4 = new List<string>();
            string name4 = "";

            List<string> stringList5 = new List<string>();
            string name5 = "";

            List<string> stringList6 = new List<string>();
            string name6 = "";

            bool toggle = false;

            // List 1, its name and the toggle are required. If any one fails to read, the method
            // returns with no output set at all.
            if (!DA.GetDataList(0, stringList1)) return;
            if (!DA.GetData(1, ref name1)) return;
            if (!DA.GetData(12, ref toggle)) return;

            // Reads for the optional pairs are not checked. An unconnected pair leaves an empty
            // list, which is later skipped, and a name of "".
            DA.GetDataList(2, stringList2);
            DA.GetData(3, ref name2);
            DA.GetDataList(4, stringList3);
            DA.GetData(5, ref name3);
            DA.GetDataList(6, stringList4);
            DA.GetData(7, ref name4);
            DA.GetDataList(8, stringList5);
            DA.GetData(9, ref name5);
            DA.GetDataList(10, stringList6);
            DA.GetData(11, ref name6);

            // If toggle is off, skip and return early
            if (!toggle)
            {
                // Only the Cancelled output is written on this path. The six index outputs stay
                // empty rather than 0.
                DA.SetData(6, true); // Cancelled
                return;
            }

            // Default indices
            int chosenIndex1 = 0;
            // A list the user never changes reports 0. This matches the starting position 0 that
            // AddOptionList is given below.
            int chosenIndex2 = 0;
            int chosenIndex3 = 0;
            int chosenIndex4 = 0;
            int chosenIndex5 = 0;
            int chosenIndex6 = 0;
            bool cancelled = false;

            // GetOption loop
            GetOption getOpt = new GetOption();
            getOpt.SetCommandPrompt("Please select options");

            // Add each non-empty list as a separate option; AddOptionList gives its index, and a
            // list left out keeps 0, which no option has.
            int option1 = 0, option2 = 0, option3 = 0, option4 = 0, option5 = 0, option6 = 0;
            if (stringList1.Count > 0)
                option1 = getOpt.AddOptionList(name1, stringList1.ToArray(), 0);

            if (stringList2.Count > 0)
                option2 = getOpt.AddOptionList(name2, stringList2.ToArray(), 0);

            if (stringList3.Count > 0)
                option3 = getOpt.AddOptionList(name3, stringList3.ToArray(), 0);

            if (stringList4.Count > 0)
                option4 = getOpt.AddOptionList(name4, stringList4.ToArray(), 0);

            if (stringList5.Count > 0)
                option5 = getOpt.AddOptionList(name5, stringList5.ToArray(), 0);

            if (stringList6.Count > 0)
                option6 = getOpt.AddOptionList(name6, stringList6.ToArray(), 0);

            while (true)
            {
                // Each Get shows the prompt once. A click on a list option returns
                // GetResult.Option and loops again so the user can change more lists. Any other
                // result ends the loop.
                var res = getOpt.Get();
                // Only an explicit cancel sets the flag. Ending the prompt another way, such as
                // pressing Enter, leaves it false and keeps the picks made so far.
                if (res == GetResult.Cancel)
                    cancelled = true;
                if (res != GetResult.Option)
                    break;

                // The picked option's Index is compared against all six stored numbers. At most
                // one matches, because each registered list gets its own number.
                // CurrentListOptionIndex is the zero-based position in that list: picking "B" from
                // {"A","B","C"} gives 1.
                CommandLineOption clo = getOpt.Option();
                if (clo != null)
                {
                    if (clo.Index == option1)
                        chosenIndex1 = clo.CurrentListOptionIndex;
                    if (clo.Index == option2)
                        chosenIndex2 = clo.CurrentListOptionIndex;
                    if (clo.Index == option3)
                        chosenIndex3 = clo.CurrentListOptionIndex;
                    if (clo.Index == option4)
                        chosenIndex4 = clo.CurrentListOptionIndex;
                    if (clo.Index == option5)
                        chosenIndex5 = clo.CurrentListOptionIndex;
                    if (clo.Index == option6)
                        chosenIndex6 = clo.CurrentListOptionIndex;
                }
            }



            // Set outputs
            DA.SetData(0, chosenIndex1);
            DA.SetData(1, chosenIndex2);
            DA.SetData(2, chosenIndex3);
            DA.SetData(3, chosenIndex4);
            DA.SetData(4, chosenIndex5);
            DA.SetData(5, chosenIndex6);
            // Cancelled is false unless the prompt was cancelled. The indices are still written in
            // both cases.
            DA.SetData(6, cancelled);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("CC7B03E5-1E98-46D2-9CF2-D965E6262125");
    }
}
