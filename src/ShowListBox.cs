/*
 * Shows a Rhino multi-selection list box of the given strings when OnOff is true and outputs the
 * items the user picked. The inputs are read in order, and any missing one ends the solve with no
 * output. Null and empty entries are removed from the list before the box opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.UI;

namespace BlocknRoll
{
    public class ShowListBox : GH_Component
    {
        public ShowListBox() : base("ShowListBox", "ShowListBox", "Ask the user to select an item in a list box", "BlocknRoll", "Util") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Title", "T", "Title of the list box", GH_ParamAccess.item);
            pManager.AddTextParameter("Message", "M", "Message to precede the list box", GH_ParamAccess.item);
            pManager.AddTextParameter("List", "L", "List to show", GH_ParamAccess.list);
            pManager.AddBooleanParameter("OnOff", "O", "Enable or disable the option selection", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Choice", "C", "Chose item", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> Liste = new List<string>();
            List<string> OutputList = new List<string>();
            string Title = "";
            string Msg = "";
            bool onOff = false;

			if (!DA.GetData(0, ref Title)) return;
            if (!DA.GetData(1, ref Msg)) return;
            if (!DA.GetDataList(2, Liste)) return;
			if (!DA.GetData(3, ref onOff)) return;

			if (!onOff)
            {
                // With OnOff false the output is null, so nothing from an earlier pick is carried
                // forward.
                DA.SetData(0, null);
                return;
            }

            // Filtrer les éléments vides ou null
            Liste = Liste.Where(item => !string.IsNullOrEmpty(item)).ToList();
            
            // Assigned inside the lambda below and read after the call returns.
            string[] selectedItems = null;
			// The dialog is opened through InvokeOnUiThread so that it runs on Rhino's UI thread.
			RhinoApp.InvokeOnUiThread((Action)(() =>
            {
                selectedItems = Dialogs.ShowMultiListBox(Title, Msg, Liste);
            }));

            // A null result from the dialog becomes an empty list, so the output is always set
            // here.
            OutputList = selectedItems?.ToList() ?? new List<string>();

			DA.SetDataList(0, OutputList);

		}

        protected override System.Drawing.Bitmap Icon => null;
        
        public override Guid ComponentGuid => new Guid("F44E87E3-57E4-499F-BBF1-B0F3AF7FD7C4");
    }
}
