/*
 * Builds a new Rhino ObjectAttributes from optional inputs: an object name, a layer, a color, and
 * parallel lists of user-text keys and values. Each input is applied only when it is given, and
 * unset inputs fall back to fixed values. The attributes object is output without being added to
 * any document, so other components can receive it as attribute input.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace BlocknRoll
{
    public class CreateAttribute : GH_Component
    {
        public CreateAttribute()
            : base("Create Object Attributes", "Attribute", "Creates Rhino object attributes", "BlocknRoll", "Attributes")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Rhino Name", "N", "The name to assign to the Rhino object", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager.AddGenericParameter("Layer", "L", "The layer on which the Rhino object should reside", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddColourParameter("Color", "C", "The color of the Rhino object", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddTextParameter("Keys", "K", "Keys for user text", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddTextParameter("Values", "V", "Values for user text", GH_ParamAccess.list);
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Attributes", "A", "The created Rhino ObjectAttributes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string rhinoName = null;
            Layer layer = null;
            Color color = Color.Empty;
            List<string> keys = new List<string>();
            List<string> values = new List<string>();

            // Every input is optional, so the GetData results are ignored and an unconnected input
            // keeps its initial value.
            DA.GetData(0, ref rhinoName);
            DA.GetData(1, ref layer);
            DA.GetData(2, ref color);
            DA.GetDataList(3, keys);
            DA.GetDataList(4, values);

            // Construction
            ObjectAttributes attr = new ObjectAttributes();
            // A name that is empty or only whitespace leaves the attribute name unset.
            if (!string.IsNullOrWhiteSpace(rhinoName))
                attr.Name = rhinoName;
            // Only the layer's table Index is stored, not the layer itself. With no layer, the
            // index is set to -1.
            if (layer != null)
                attr.LayerIndex = layer.Index;
            else
                attr.LayerIndex = -1; // Par défaut

            // Color.Empty marks an unconnected color input. Both branches take the color from the
            // object; without input, that color is Transparent.
            if (!color.IsEmpty)
            {
                attr.ObjectColor = color;
                attr.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
            }
            else
            {
                attr.ObjectColor = System.Drawing.Color.Transparent;
                attr.ColorSource = ObjectColorSource.ColorFromObject;
            }
                

            // Keys and values pair by index and must have equal counts. Two empty lists match and
            // add nothing. By contrast, 3 keys with 2 values add no user text at all and raise a
            // warning.
            if (keys.Count == values.Count)
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    attr.SetUserString(keys[i], values[i]);
                }
            }
            else if (keys.Count > 0 || values.Count > 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mismatched keys and values for user text.");
            }

            DA.SetData(0, attr);
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.CreateAttribute.ToBitmap();
        public override Guid ComponentGuid => new Guid("A4457ABF-765B-4683-B61C-6AC6053E34C6");
    }
}
