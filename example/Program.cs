// The host's part, as Grasshopper inside Rhino plays it, through the stand-ins in stubs/: opens the
// documents, loads the plug-in, lists its components, then solves one wired definition.
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace BlocknRoll.Example
{
    /// <summary>
    /// Only public, concrete GH_Component subclasses are made, each through a public parameterless
    /// constructor, which CreateInstance needs; sorting by category, subcategory and name keeps the
    /// printed list in a fixed order.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            RhinoDoc doc = RhinoDoc.Create(null);
            var gh = new GH_Document();
            Instances.DocumentServer.AddDocument(gh);

            // Grasshopper finds the plug-in's GH_AssemblyInfo, then creates every public component.
            var assembly = typeof(BlocknRollInfo).Assembly;
            // Single throws unless the assembly holds exactly one type assignable to
            // GH_AssemblyInfo.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(assembly.GetTypes().Single(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            var components = assembly.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t))
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .OrderBy(c => c.Category).ThenBy(c => c.SubCategory).ThenBy(c => c.Name).ToList();
            Console.WriteLine($"{info.Name}: {components.Count} components");
            foreach (GH_Component c in components)
                Console.WriteLine($"{c.Category} | {c.SubCategory} | {c.Name} | {c.NickName}");

            // A box from the origin to (2, 1, 1), so 2 by 1 by 1, goes into the Rhino document as
            // a Brep; its id is used below to read the stored geometry back as the definition's
            // input.
            Guid boxId = doc.Objects.Add(new BoundingBox(Point3d.Origin, new Point3d(2, 1, 1)).ToBrep(), null);

            // Components are added upstream first because the stub's GH_Document solves them in
            // the order added, and each input reads its sources' outputs as they stand at that
            // moment; the values follow the input indexes, and a null leaves that input's
            // registered default.
            var layer = Add(gh, new CreateModifyLayer(), "Structure/Etage1", null, null, true);
            var findLayer = Add(gh, new FindLayerByPath(), layer.Params.Output[1]);
            var attributes = Add(gh, new CreateAttribute(), "Beam", findLayer.Params.Output[0], null, "Material", "Steel");
            var definition = Add(gh, new AddBlockDefinition(), "Beam", doc.Objects.Find(boxId).Geometry, attributes.Params.Output[0], null, true);
            var instance = Add(gh, new CreateVirtualInstance(), definition.Params.Output[0], Transform.Translation(new Vector3d(10, 0, 0)));
            var bake = Add(gh, new AddInstanceObject(), instance.Params.Output[0], attributes.Params.Output[0], true);
            var query = Add(gh, new QueryInstances(), true);
            var userTexts = Add(gh, new GetUserTexts(), query.Params.Output[1]);
            gh.NewSolution(false);

            foreach (GH_Component c in gh.Objects)
            {
                Console.WriteLine(c.Name);
                foreach (IGH_Param output in c.Params.Output)
                    Console.WriteLine($"  {output.Name}: {string.Join(", ", output.VolatileData.Branches.SelectMany(b => b).Select(g => g?.ToString() ?? "<null>"))}");
                foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                    foreach (string message in c.RuntimeMessages(level))
                        Console.WriteLine($"  {level}: {message}");
            }
        }

        /// <summary>Adds the component; each input is wired from an output, typed in, or left empty (null).</summary>
        private static GH_Component Add(GH_Document gh, GH_Component component, params object[] inputs)
        {
            gh.AddObject(component, false);
            for (int i = 0; i < inputs.Length; i++)
            {
                // An input can get both a wire and typed-in data, but Collect reads persistent
                // data only when it has no sources; an index past the registered inputs throws.
                if (inputs[i] is IGH_Param source) component.Params.Input[i].AddSource(source);
                else if (inputs[i] != null) component.Params.Input[i].SetPersistentData(inputs[i]);
            }
            return component;
        }
    }
}
