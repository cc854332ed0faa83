/*
 * Component that lists every user text entry on an attributes object as two parallel outputs, keys
 * and their values, in the order the collection reports them. Null attributes produce an error,
 * while an unread input ends the solve with no message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Grasshopper.Kernel;
using Rhino.DocObjects;


namespace BlocknRoll
{
    public class GetUTattributes : GH_Component
    {
        public GetUTattributes()
          : base("GetUTattributes", "GetUTA", "Extracts user text attributes from the provided attributes", "BlocknRoll", "Attributes") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Attributes", "A", "Attributes to extract user text from", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "List of user text keys", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "List of user text values", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            ObjectAttributes attributes = null;
            // Returning without a message leaves both outputs empty when nothing is supplied.
            if (!DA.GetData(0, ref attributes)) return;

            if (attributes == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input attributes are null.");
                return;
            }

            List<string> keys = new List<string>();
            List<string> values = new List<string>();

            // Extract user text from the attributes
            NameValueCollection userTextCollection = attributes.GetUserStrings();
            // Keys and values are added in the same iteration, so index n of Values belongs to
            // index n of Keys. A key holding several values comes back from the indexer as one
            // comma-joined string.
            foreach (string key in userTextCollection.AllKeys)
            {
                keys.Add(key);
                values.Add(userTextCollection[key]);
            }

            DA.SetDataList(0, keys);
            DA.SetDataList(1, values);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("2E1A1677-95A6-4C40-9A9D-D97FC49C481C");
    }
}
