/*
 * Component that looks up user text on an attributes object for a caller-supplied list of keys and
 * returns the values in the same order as the keys. If either input cannot be read, or the
 * attributes are null, it reports an error and outputs nothing. Otherwise the output has one entry
 * per input key, so values can be matched to keys by index.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace BlocknRoll
{
    public class GetUTAvalues : GH_Component
    {
        public GetUTAvalues()
          : base("GetUTAvalues", "GetUTAValues", "Extracts user text values for specified keys from the provided attributes", "BlocknRoll", "Attributes") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Attributes", "A", "Attributes to extract user text from", GH_ParamAccess.item);
            pManager.AddTextParameter("Keys", "K", "List of user text keys", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Values", "V", "List of user text values corresponding to the provided keys", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            ObjectAttributes attributes = null;
            List<string> inputKeys = new List<string>();
            // Both inputs must be read successfully, and either failure stops the solve with the
            // same error.
            if (!DA.GetData(0, ref attributes) || !DA.GetDataList(1, inputKeys))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to collect input data.");
                return;
            }

            if (attributes == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input attributes are null.");
                return;
            }

            List<string> outputValues = new List<string>();

            // Extract user text values for the specified keys
            NameValueCollection userTextCollection = attributes.GetUserStrings();
            foreach (string key in inputKeys)
            {
                // The NameValueCollection indexer returns null for a key that is not present, so
                // missing keys yield null entries and values stay aligned with keys; e.g. keys [a,
                // x] where only a exists give [value of a, null]. Repeated input keys repeat their
                // value.
                outputValues.Add(userTextCollection[key]);
            }

            DA.SetDataList(0, outputValues);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resource1.GetUTAvalues.ToBitmap();
        public override Guid ComponentGuid => new Guid("E9DFEF01-6FEB-4081-8FC9-E96891E9E493");
    }
}
