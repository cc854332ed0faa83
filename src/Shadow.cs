/*
 * Builds a virtual block instance from a definition and a transform, and also outputs the
 * definition's contents as loose geometry placed by that transform. SolveInstance checks both
 * inputs and emits a GH_Instance. It then walks the definition's objects through a local function
 * that duplicates each object's geometry and applies the transforms. The copies are collected in
 * one list for the second output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using BlocknRoll.Properties;
using Grasshopper;

namespace BlocknRoll
{
    public class Shadow : GH_Component
    {
        public Shadow() : base("Shadow", "Shadow",
            "Bake virtual instance in Rhino",
            "BlocknRoll", "Blocks") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Block Definition", "D", "The block definition to instantiate", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "T", "Transformation to apply to the block instance", GH_ParamAccess.item);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Virtual Instance", "Vi", "The virtual block instance created", GH_ParamAccess.item);
            pManager.AddGenericParameter("Shadow", "S", "Objects in the block definition with transformations applied", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            InstanceDefinition definition = null;
            Transform xform = Transform.Identity;

            // Both inputs are required; if either is missing or cannot be converted, the solve
            // stops with an error and no outputs.
            if (!DA.GetData(0, ref definition) || !DA.GetData(1, ref xform))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input");
                return;
            }

            if (definition == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid block definition");
                return;
            }

            var virtualInstance = new GH_Instance(definition, xform);
            DA.SetData(0, virtualInstance);

            // Filled by the local function below, which captures this list from the enclosing
            // method, so every call appends to the same list.
            List<GeometryBase> shadowObjects = new List<GeometryBase>();

            void CollectGeometries(InstanceDefinition def, Transform parentTransform)
            {
                foreach (RhinoObject rhinoObj in def.GetObjects())
                {
                    // A nested block contributes the geometry of its own definition's objects, not
                    // the instance object itself.
                    if (rhinoObj is InstanceObject nestedInstance)
                    {
                        InstanceDefinition nestedDef = nestedInstance.InstanceDefinition;
                        Transform nestedXform = nestedInstance.InstanceXform;

                        foreach (RhinoObject nestedObj in nestedDef.GetObjects())
                        {
                            GeometryBase nestedGeom = nestedObj.Geometry;
                            // Objects without geometry are skipped here and in the plain branch
                            // below.
                            if (nestedGeom != null)
                            {
                                GeometryBase copy = nestedGeom.Duplicate();
                                // The nested transform is applied first, taking the geometry into
                                // the outer definition's space, and parentTransform then places
                                // it; e.g. a nested move of 10 along X followed by a parent scale
                                // of 2 about the origin sends a point at the origin to (20,0,0),
                                // while the reverse order would give (10,0,0).
                                copy.Transform(nestedXform);
                                copy.Transform(parentTransform);
                                shadowObjects.Add(copy);
                            }
                        }
                    }
                    else
                    {
                        GeometryBase geom = rhinoObj.Geometry;
                        if (geom != null)
                        {
                            // Transforming a duplicate keeps the definition's own geometry
                            // unchanged.
                            GeometryBase copy = geom.Duplicate();
                            copy.Transform(parentTransform);
                            shadowObjects.Add(copy);
                        }
                    }
                }
            }

            CollectGeometries(definition, xform);
            DA.SetDataList(1, shadowObjects);
        }

        protected override System.Drawing.Bitmap Icon => Resource1.SavedBooleanComponent.ToBitmap();
        public override Guid ComponentGuid => new Guid("7A8A1E86-8C7B-416B-B69A-BB4F0C6F829F");
    }
}
