/*
 * Minimizes the Grasshopper editor window each time the component solves; it takes no inputs and
 * produces no outputs.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace BlocknRoll
{
    public class MinimizeWindow : GH_Component
    {
        public MinimizeWindow ()
            : base("Window", "MiniW", "Minimizes the Grasshopper window", "BlocknRoll", "Util")
            
        {
        }

        protected override void RegisterInputParams (GH_Component.GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams (GH_Component.GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // DocumentEditor can be null when no editor form exists, so the window state is only
            // set when one is present.
            var ghwindow = Grasshopper.Instances.DocumentEditor;
            if (ghwindow != null) {
                ghwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            }
        }

        protected override Bitmap Icon {
            get {
                return null;
            }
        }

        public override Guid ComponentGuid {
            get {
                return new Guid("C31E4B3D-10D8-443C-94F7-B127F04A299D");
            }
        }
    }
}
