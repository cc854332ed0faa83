/*
 * Writes key-value pairs into the document-level user text of the active Rhino document when Go is
 * true. The keys and values lists are paired by index and must have equal length. Keys that are
 * null, empty or whitespace are skipped. Every other key is set to its value, replacing an earlier
 * value under that key, after which the document is flagged as modified and Done is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;

namespace BlocknRoll
{
    public class SetDocUT : GH_Component
    {
        public SetDocUT()
            : base("Set Doc UserText", "SetDocUT",
                  "Ajoute ou met à jour les user texts du document Rhino.",
                  "BlocknRoll", "Attributes")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "Clés à ajouter ou modifier", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "Valeurs à attribuer", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Go", "Go", "Exécuter la mise à jour", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Done", "D", "Renvoie true si la mise à jour a été faite", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> keys = new List<string>();
            List<string> values = new List<string>();
            bool go = false;

            // Any missing input ends the solve with no output at all, not even false.
            if (!DA.GetDataList(0, keys)) return;
            if (!DA.GetDataList(1, values)) return;
            if (!DA.GetData(2, ref go)) return;

            // Par défaut = false
            if (!go)
            {
                DA.SetData(0, false);
                return;
            }

            // Mismatched lengths write nothing; e.g. three keys and two values give an error and
            // Done false.
            if (keys.Count != values.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Le nombre de clés et de valeurs doit être identique.");
                DA.SetData(0, false);
                return;
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;

            for (int i = 0; i < keys.Count; i++)
            {
                // When a key repeats, the pair with the higher index is written last, so its value
                // is the one that remains.
                string key = keys[i];
                string value = values[i];
                if (!string.IsNullOrWhiteSpace(key))
                {
                    doc.Strings.SetString(key, value);
                }
            }

            // Flagging the document as modified makes Rhino treat the user-text change as unsaved
            // work.
            doc.Modified = true;
            DA.SetData(0, true);
        }

        protected override Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("C98995EC-A72A-4E39-B3A2-61153CA6CEB2");
    }
}
