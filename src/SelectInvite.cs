/*
 * When OnOff is true, this prompts the user in Rhino to pick one or more objects. It then makes
 * the document selection exactly the picked objects, and the single output tells whether the pick
 * succeeded. With OnOff false or missing, no prompt appears and the output is false.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace BlocknRoll
{
    public class SelectInvite : GH_Component
    {
        public SelectInvite() : base("SelectInvite", "SelCmd", "If objects are selected A=true, if not ask for selection", "BlocknRoll", "Util") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("OnOff", "O", "Enable object selection", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Resul", "R", "True if objects are selected", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool onOff = false;
            if (!DA.GetData(0, ref onOff) || !onOff)
            {
                DA.SetData(0, false);
                return;
            }

            GetObject go = new GetObject();
            go.SetCommandPrompt("Sélectionnez des objets");
            // With GroupSelect on, picking one member of a group picks the whole group.
            go.GroupSelect = true;
            // A minimum of 1 and a maximum of 0 mean at least one object and no upper limit.
            go.GetMultiple(1, 0);

            // Any result other than Success, such as a cancelled pick, outputs false without
            // touching the selection code below.
            if (go.CommandResult() == Rhino.Commands.Result.Success)
            {
                // The picked objects are gathered into this list before UnselectAll, so they can
                // be selected again after the document selection is cleared.
                var selectedObjects = new System.Collections.Generic.List<RhinoObject>();
                for (int i = 0; i < go.ObjectCount; i++)
                {
                    var rhObj = go.Object(i).Object();
                    selectedObjects.Add(rhObj);
                }

                // Resélection
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                foreach (var obj in selectedObjects)
                {
                    // Selecting each picked object after UnselectAll leaves the document selection
                    // holding exactly the picked objects.
                    obj.Select(true);
                }

                DA.SetData(0, true);
            }
            else
            {
                DA.SetData(0, false);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("922BCA04-1413-4F67-A25A-A468FE79AF64");
    }
}
