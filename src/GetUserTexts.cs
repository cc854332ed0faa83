/*
 * Component that reads user text directly from a Rhino object reached through its Grasshopper
 * wrapper, rather than from an attributes value. With no keys given it returns every stored key
 * with its value. With keys given it returns exactly those keys in input order, each paired with
 * its value, or with null when the key is absent. An empty input gives a warning, and an input
 * that does not resolve to a RhinoObject gives an error.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;


namespace BlocknRoll
{
    public class GetUserTexts : GH_Component
    {
        public GetUserTexts() : base("GetUserTexts", "GetUtext", "get user texts attached to an objects", "BlocknRoll", "Attributes") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "The object to retrieve UserText from", GH_ParamAccess.item);
            pManager.AddTextParameter("Keys", "K", "Optional list of keys to retrieve values for", GH_ParamAccess.list);
            // Marking Keys optional lets the component solve with it unconnected; keyFilter then
            // stays empty and the all-keys branch runs.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "List of UserText keys", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "List of corresponding UserText values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object inputObject = null;
            List<string> keyFilter = new List<string>();

            if (!DA.GetData(0, ref inputObject) || inputObject == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No object provided.");
                return;
            }

            // The return value is not checked: if Keys has no data, keyFilter stays empty, which
            // selects the all-keys branch.
            DA.GetDataList(1, keyFilter);

            IGH_Goo gooObject = inputObject as IGH_Goo;
            if (gooObject != null)
            {
                RhinoObject rhinoObject = gooObject.ScriptVariable() as RhinoObject;
                if (rhinoObject != null)
                {
                    System.Collections.Specialized.NameValueCollection userStrings = rhinoObject.Attributes.GetUserStrings();
                    List<string> keys = new List<string>();
                    List<string> values = new List<string>();

                    // An empty filter means no selection was made, so every stored entry is
                    // returned.
                    if (keyFilter.Count == 0)
                    {
                        // Get all
                        foreach (string key in userStrings.AllKeys)
                        {
                            keys.Add(key);
                            values.Add(userStrings[key]);
                        }
                    }
                    else
                    {
                        // Get only filtered keys
                        foreach (string key in keyFilter)
                        {
                            // Requested keys are echoed even when absent, so both outputs stay
                            // index-aligned with the request; e.g. filter [Name, Foo] on an object
                            // holding only Name gives Keys [Name, Foo] and Values [its value,
                            // null].
                            keys.Add(key);
                            values.Add(userStrings[key]);
                        }
                    }

                    DA.SetDataList(0, keys);
                    DA.SetDataList(1, values);
                    // Returning here skips the error below, which is reached only by inputs that
                    // are not goo or whose value is not a RhinoObject.
                    return;
                }
            }

            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input is not a valid Rhino object.");
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resource1.GetUserTexts.ToBitmap();
        public override Guid ComponentGuid => new Guid("BAA56C2D-22B9-41D1-8B20-E5E83F7FDCAF");
    }
}
