/*
 * Closes the Grasshopper document that holds this component when Go is true. It does this by
 * removing the document from the document server and then disposing it. The component registers no
 * outputs, so closing is its only effect.
 */
using System;
using Grasshopper.Kernel;

namespace BlocknRoll
{
    public class CloseGh : GH_Component
    {
        public CloseGh()
          : base("CloseGh", "CloseGh",
              "Close active Grasshopper definition",
              "BlocknRoll", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Go", "Go", "Close grasshopper definition", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) 
        {

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get go input
            bool go = false;
            // A missing or false Go does nothing, so only an explicit true closes the document.
            if (!DA.GetData(0, ref go) || !go)
                return;

            GH_Document doc = OnPingDocument();

            // OnPingDocument gives null when the component belongs to no document, and then
            // nothing is closed.
            if (doc is null)
                return;

            // The document is removed from the server before it is disposed, so the server no
            // longer lists it while it is torn down.
            Grasshopper.Instances.DocumentServer.RemoveDocument(doc);
            doc.Dispose();
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("C9375845-B916-41A8-A4C6-81644E513C41");
    }
}
