/*
 * Sets user text key/value pairs on a Rhino object when Update is true, optionally clearing all of
 * the object's existing user text first. The object arrives as goo and is unwrapped with
 * ScriptVariable. Keys and values are paired by index, and the changes are committed to the
 * document.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BlocknRoll.Properties;
using Rhino.DocObjects;

namespace BlocknRoll
{
    public class ModifyUserTexts : GH_Component
    {
        public ModifyUserTexts()
            : base("Modify UserText", "ModUserText", 
                  "Modify or add UserTexts to an object", "BlocknRoll", "Attributes")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "The object to modify UserTexts", GH_ParamAccess.item);
            pManager.AddTextParameter("Keys", "K", "Keys of the UserTexts to modify or add", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "Values of the UserTexts to modify or add", GH_ParamAccess.list);
            pManager.AddBooleanParameter("DeleteOriginals", "X", "True to delete all existing UserTexts before adding new ones", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Update", "U", "True to update UserTexts, false to ignore", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "True if the operation was successful", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object obj = null;
            List<string> keys = new List<string>();
            List<string> values = new List<string>();
            bool deleteOriginals = false;
            bool doUpdate = false;

            // Every input must be read; any failure ends the solve with Result false.
            if (!DA.GetData(0, ref obj) || !DA.GetDataList(1, keys) || !DA.GetDataList(2, values) ||
                !DA.GetData(3, ref deleteOriginals) || !DA.GetData(4, ref doUpdate))
            {
                DA.SetData(0, false);
                return;
            }

            // Keys and values must match one to one. For example, three keys with two values is
            // rejected before the object is touched.
            if (!doUpdate || keys.Count != values.Count)
            {
                DA.SetData(0, false);
                return;
            }
            IGH_Goo gooObj = obj as IGH_Goo;
            RhinoObject rhinoObject = null;
            if (gooObj != null)
            {
                // ScriptVariable yields the underlying value; anything that is not a RhinoObject
                // leaves rhinoObject null and fails below.
                rhinoObject = gooObj.ScriptVariable() as RhinoObject;
            }

            if (rhinoObject == null)
            {
                DA.SetData(0, false);
                return;
            }

            if (deleteOriginals)
            {
                // Supprimer tous les UserTexts existants
                foreach (string key in rhinoObject.Attributes.GetUserStrings().AllKeys)
                {
                    // Clearing happens before the new pairs are written, so the keys given in the
                    // inputs survive the clear.
                    rhinoObject.Attributes.DeleteUserString(key);
                }
            }

            // Ajouter ou mettre à jour les UserTexts
            for (int i = 0; i < keys.Count; i++)
            {
                // Later pairs overwrite earlier ones, so a key listed twice ends with its last
                // value.
                rhinoObject.Attributes.SetUserString(keys[i], values[i]);
            }

            // Pushes the edited attributes back to the document; Result becomes true whatever
            // CommitChanges returns.
            rhinoObject.CommitChanges(); 
            DA.SetData(0, true);
        }

        protected override System.Drawing.Bitmap Icon => Resource1.ModifyUserTexts.ToBitmap();
        public override Guid ComponentGuid => new Guid("CC8D2A94-BC98-46E4-9065-426793C22563");
    }
}
