using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlocknRoll.Tests
{
    /// <summary>
    /// Does the host's part for each test: an open Rhino document and a Grasshopper document on the
    /// server, components added to it with their inputs typed in or wired, and the solution run.
    /// </summary>
    public abstract class Host : IDisposable
    {
        protected readonly RhinoDoc Doc = RhinoDoc.Create(null);
        protected readonly GH_Document Gh = new GH_Document();

        protected Host() { Instances.DocumentServer.AddDocument(Gh); }

        /// <summary>
        /// Adds the component with its inputs in order: an IGH_Param is wired, an object[] typed in as
        /// a list, null left as it is, anything else typed in as one item.
        /// </summary>
        protected T Add<T>(T component, params object[] inputs) where T : GH_Component
        {
            Gh.AddObject(component, false);
            for (int i = 0; i < inputs.Length; i++)
            {
                IGH_Param input = component.Params.Input[i];
                if (inputs[i] is IGH_Param source) input.AddSource(source);
                else if (inputs[i] is object[] list) input.SetPersistentData(list);
                else if (inputs[i] != null) input.SetPersistentData(inputs[i]);
            }
            return component;
        }

        /// <summary>Adds the component, then solves the document.</summary>
        protected T Run<T>(T component, params object[] inputs) where T : GH_Component
        {
            Add(component, inputs);
            Gh.NewSolution(false);
            return component;
        }

        /// <summary>The values an output holds, in order.</summary>
        protected static List<object> Out(GH_Component component, int output) =>
            component.Params.Output[output].VolatileData.Branches.SelectMany(b => b).Select(g => g?.ScriptVariable()).ToList();

        protected static object Out1(GH_Component component, int output) => Out(component, output).SingleOrDefault();

        protected static IList<string> Errors(GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Error);

        protected static IList<string> Warnings(GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Warning);

        public virtual void Dispose()
        {
            Instances.DocumentServer.RemoveDocument(Gh);
            Gh.Dispose();
            Doc.Dispose();
        }
    }
}
