/*
 * Loads the plugin assembly by reflection and checks that Grasshopper can build each of its
 * components, pinning the plugin name, component count, unique ids, category, total parameter
 * count and icon count.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Xunit;

namespace BlocknRoll.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void PluginLoadsAndGrasshopperCreatesAllComponents()
        {
            var assembly = typeof(BlocknRollInfo).Assembly;
            // Single throws unless exactly one assembly-info type exists.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(assembly.GetTypes().Single(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Assert.Equal("BlocknRoll", info.Name);

            // Only public concrete components are built, each through its parameterless
            // constructor.
            var components = assembly.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t))
                .Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();

            Assert.Equal(56, components.Count);
            Assert.Equal(56, components.Select(c => c.ComponentGuid).Distinct().Count());
            Assert.All(components, c => Assert.Equal("BlocknRoll", c.Category));
            // Inputs plus outputs over all components; adding or removing a parameter changes this
            // sum.
            Assert.Equal(220, components.Sum(c => c.Params.Input.Count + c.Params.Output.Count));
            Assert.Equal(21, components.Count(c => c.Icon_24x24?.Width > 0));
        }
    }
}
