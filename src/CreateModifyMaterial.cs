/*
 * Creates or updates a material in the active Rhino document by name when Go is true. A material
 * found by name is edited; otherwise a new one is created with that name. Color, transparency,
 * shine and reflectivity are then written to it. The material is committed with Modify at its
 * existing index or with Add, and the material stored at the resulting index is output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;

namespace BlocknRoll
{
    public class CreateModifyMaterial : GH_Component
    {
        public CreateModifyMaterial()
          : base("Create/Modify Material", "ModMaterial", "Creates or modifies a Rhino material", "BlocknRoll", "Layers") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Go", "Go", "Execute the material creation/modification", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Material name", GH_ParamAccess.item);
            pManager.AddColourParameter("Color", "C", "Material color", GH_ParamAccess.item);
            pManager.AddNumberParameter("Transparency", "T", "Transparency [0.0 - 1.0]", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Shine", "S", "Shine value [0.0 - 1.0]", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Reflectivity", "R", "Reflectivity [0.0 - 1.0]", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Resulting Rhino material", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Done", "D", "True if material was created or modified", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool go = false;
            string name = "";
            Color color = Color.Gray;
            double transparency = 0.0;
            double shine = 0.5;
            double reflectivity = 0.0;

            DA.GetData(0, ref go);
            // Go is checked before any other input is read, so with Go false only Done is set, to
            // false.
            if (!go)
            {
                DA.SetData(1, false);
                return;
            }

            // Return values are ignored, so unconnected inputs keep the defaults above; for
            // example, the color stays Gray and shine stays 0.5.
            DA.GetData(1, ref name);
            DA.GetData(2, ref color);
            DA.GetData(3, ref transparency);
            DA.GetData(4, ref shine);
            DA.GetData(5, ref reflectivity);

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            // The true argument skips deleted materials when matching the name, and a negative
            // result leads to a new material.
            int index = doc.Materials.Find(name, true);
            Material mat;

            if (index >= 0)
            {
                mat = doc.Materials[index];
            }
            else
            {
                mat = new Material();
                mat.Name = name;
            }

            mat.DiffuseColor = color;
            mat.Transparency = transparency;
            mat.Shine = shine;
            mat.Reflectivity = reflectivity;

            int matIndex = -1;

            // Index separates a material taken from the table, which is committed in place with
            // Modify, from the new material, which goes to Add.
            if (mat.Index >= 0)
            {
                // Modify existing material
                if (doc.Materials.Modify(mat, mat.Index, quiet: true))
                {
                    matIndex = mat.Index;
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Échec de la modification du matériau.");
                    DA.SetData(1, false);
                    return;
                }
            }
            else
            {
                // Add new material
                matIndex = doc.Materials.Add(mat);
            }

            // The output is read back from the table at matIndex rather than from the local
            // object, so it shows what the table holds.
            DA.SetData(0, doc.Materials[matIndex]);
            DA.SetData(1, true);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("655210C0-DA5B-472D-9B7E-587500FF8F20");
    }
}
