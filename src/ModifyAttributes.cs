/*
 * Copies selected fields of an ObjectAttributes value onto an existing Rhino object and commits
 * them to the document when Update is true. All three inputs must convert, or Result is false. The
 * object's name, layer, color and user strings are each overwritten only when the supplied
 * attributes give a usable value, and everything else on the object stays as it was.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;


using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using BlocknRoll.Properties;

namespace BlocknRoll
{
    public class ModifyAttributes : GH_Component
    {
        public ModifyAttributes ()
            : base("Modify Attributes", "ModifyAttr", "Modify specified attributes to a Rhino object", "BlocknRoll", "Attributes")
        {
        }

        protected override void RegisterInputParams (GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object", "O", "Rhino object to modify", GH_ParamAccess.item);
            pManager.AddGenericParameter("Attributes", "A", "Attributes to apply to the object", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Update", "U", "Set to true to apply the attributes", GH_ParamAccess.item, false);


        }

        protected override void RegisterOutputParams (GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "True if the operation was successful", GH_ParamAccess.item);
            pManager.AddGenericParameter("Objects", "O", "Objects contained in the block definition", GH_ParamAccess.item);

        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {

            RhinoObject rhinoObject = null;
            ObjectAttributes attributes = null;
            bool update = false;


            // GetData fails when an input is missing or does not convert to RhinoObject,
            // ObjectAttributes or bool, and any such failure ends the solve with Result false.
            if (!DA.GetData(0, ref rhinoObject) || !DA.GetData(1, ref attributes) || !DA.GetData(2, ref update))
            {
                DA.SetData(0, false);
                return;
            }

          

            if (!update)
            {
                DA.SetData(0, false);
                return;
            }

            if (rhinoObject != null && attributes != null)
            {
                if (attributes.Name != null)
                {
                    rhinoObject.Attributes.Name = attributes.Name;
                }

                // The layer index is copied only when it lies inside the active document's layer
                // table. For example, index 5 with 3 layers is ignored and the object keeps its
                // layer.
                if (attributes.LayerIndex >= 0 && attributes.LayerIndex < Rhino.RhinoDoc.ActiveDoc.Layers.Count)
                {
                    rhinoObject.Attributes.LayerIndex = attributes.LayerIndex;
                }

                // A color with zero alpha counts as no color given, so a fully transparent
                // ObjectColor leaves the object's color untouched.
                if (attributes.ObjectColor.A != 0)
                {
                    rhinoObject.Attributes.ObjectColor = attributes.ObjectColor;
                }

                NameValueCollection userStrings = attributes.GetUserStrings();
                if (userStrings != null && userStrings.Count > 0)
                {
                    // User strings are merged: keys present in the input overwrite the object's
                    // values, and keys the input lacks are kept.
                    foreach (string key in userStrings.AllKeys)
                    {
                        rhinoObject.Attributes.SetUserString(key, userStrings[key]);
                    }
                }

                // Writes the edited attributes back to the document object; Result is set to true
                // here whatever CommitChanges returns.
                rhinoObject.CommitChanges();
                DA.SetData(0, true);
            }
            else
            {
      
                DA.SetData(0, false);
            }
        }

        protected override Bitmap Icon {
            get {
                return Resource1.ModifyAttributes.ToBitmap();
            }
        }

        public override Guid ComponentGuid {
            get {
                return new Guid("0867A286-31AA-4626-A664-F5F8C0640CCB");
            }
        }
    }
}
