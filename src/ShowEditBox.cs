/*
 * Shows a Rhino edit box with the given title and message when OnOff is true, and outputs the text
 * the user wrote; with OnOff false the output is null. All three inputs must be present, or the
 * solve ends without output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.UI;

namespace BlocknRoll
{
    public class ShowEditBox : GH_Component
    {
        public ShowEditBox() : base("ShowEditBox", "ShowEditBox", "Ask the user to write a text", "BlocknRoll", "Util") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Title", "T", "Title of the list box", GH_ParamAccess.item);
            pManager.AddTextParameter("Message", "M", "Message to precede the list box", GH_ParamAccess.item);
            pManager.AddBooleanParameter("OnOff", "O", "Enable or disable the option selection", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Written text", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string msg = "";
            string title = "";
            bool onOff = false;
            string writtenText = "";

            if (!DA.GetData(0, ref title)) return;
            if (!DA.GetData(1, ref msg)) return;
            if (!DA.GetData(2, ref onOff)) return;

            if (!onOff)
            {
                // Setting null here clears any text left from an earlier solve.
                DA.SetData(0, null);
                return;
            }

            // The box opens with an empty default text, and the true argument asks for a multiline
            // box.
            Dialogs.ShowEditBox(title, msg, "", true, out writtenText);

            DA.SetData(0, writtenText);
        }
        
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("85AF77B9-B049-4617-8278-B1FBD1569561");
    }
}
