/*
 * Creates or updates a layer in the active Rhino document from a slash-separated path once GO is
 * true. The path is walked from the root. Each part is looked up by name among the current
 * parent's children and reused if found; if not, it is added under the previous layer, so missing
 * ancestors are created along the way. Only a newly created last layer gets the input color. An
 * optional material, found by name, is assigned to the final layer. The outputs report success and
 * the final layer's full path.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using System.Drawing;

namespace BlocknRoll
{
    public class CreateModifyLayer : GH_Component
    {
        public CreateModifyLayer()
          : base("Create or Modify Layer", "LayerSet", "Create or modify a Rhino layer (supports Human-style path)", "BlocknRoll", "Layers")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("FullPath", "F", "Full path of the layer to create (e.g., Structure/Etage1/Poutre)", GH_ParamAccess.item);
            pManager.AddColourParameter("Color", "C", "Layer color", GH_ParamAccess.item, Color.Black);
            pManager.AddTextParameter("Material", "M", "Optional: name of existing material to assign", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddBooleanParameter("GO", "G", "Execute creation/modification", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Done", "D", "Returns true if the layer was created or modified", GH_ParamAccess.item);
            pManager.AddTextParameter("ResultPath", "R", "Final full path of the created or modified layer", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string fullPath = null;
            Color color = Color.Black;
            bool run = false;
            string materialName = "";

            // Path and color are required, and a missing one ends the solve without setting Done.
            // The material stays optional, and its empty default means no material is assigned.
            if (!DA.GetData(0, ref fullPath)) return;
            if (!DA.GetData(1, ref color)) return;
            DA.GetData(2, ref materialName);
            if (!DA.GetData(3, ref run) || !run)
            {
                DA.SetData(0, false);
                return;
            }

            var doc = RhinoDoc.ActiveDoc;
            var layerTable = doc.Layers;

            // Empty parts are dropped, so "/A//B/" is the path A/B and a path of slashes alone
            // has no part.
            string[] parts = fullPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // An empty path string also yields no part and fails here.
            if (parts.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid path structure.");
                DA.SetData(0, false);
                return;
            }

            // parentId starts as Guid.Empty, so the first part matches only top-level layers.
            // After that it carries each resolved layer's Id down to the next part.
            Guid parentId = Guid.Empty;
            int finalIndex = -1;

            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                int existingIndex = -1;

                // The whole layer table is scanned once for every part of the path.
                foreach (var l in layerTable)
                {
                    // A layer matches only when both name and parent match, so "A/B" and "C/B"
                    // stay separate layers; a deleted layer never matches.
                    if (!l.IsDeleted && l.Name == part && l.ParentLayerId == parentId)
                    {
                        existingIndex = l.Index;
                        parentId = l.Id;
                        break;
                    }
                }

                if (existingIndex == -1)
                {
                    var newLayer = new Layer { Name = part, ParentLayerId = parentId };
                    // Only a newly created last part gets the input color, and an existing last
                    // layer keeps its color. For Structure/Etage1/Poutre where only Structure
                    // exists, Etage1 and Poutre are added and only Poutre is colored.
                    if (i == parts.Length - 1)
                    {
                        newLayer.Color = color;
                    }
                    finalIndex = layerTable.Add(newLayer);
                    // The parent for the next part is read from the layer stored in the table at
                    // the index Add returned.
                    parentId = layerTable[finalIndex].Id;
                }
                else
                {
                    finalIndex = existingIndex;
                }
            }

            // Appliquer le matériau si spécifié
            if (!string.IsNullOrWhiteSpace(materialName) && finalIndex >= 0)
            {
                // The true argument skips deleted materials when matching the name. If no material
                // matches, the layer is left unchanged and a warning is raised.
                int matIndex = doc.Materials.Find(materialName, true);
                if (matIndex >= 0)
                {
                    var layer = layerTable[finalIndex];
                    layer.RenderMaterialIndex = matIndex;
                    // Modify commits the changed layer back to the table at finalIndex.
                    layerTable.Modify(layer, finalIndex, true);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Material '{materialName}' not found.");
                }
            }

            DA.SetData(0, true);
            // FullPath is built from the stored hierarchy, so empty segments dropped from the
            // input do not appear in the output.
            DA.SetData(1, layerTable[finalIndex].FullPath);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("F835828C-F72A-4ED6-AB82-FD8CEA6D6E36");
    }
}
