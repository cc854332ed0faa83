// Stand-in for Grasshopper's plug-in loading, components, parameters and documents, written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>The open documents: the host opens a document by adding it here.</summary>
        public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();

        /// <summary>The Grasshopper window, set by the host when it shows it; null before.</summary>
        public static GUI.GH_DocumentEditor DocumentEditor { get; set; }
    }
}

namespace Grasshopper.GUI
{
    /// <summary>The Grasshopper window.</summary>
    public class GH_DocumentEditor : System.Windows.Forms.Form { }
}

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    /// <summary>
    /// Grasshopper's own enum also has Blank and Remark levels; this stub knows only Warning and
    /// Error, so the example prints only these two.
    /// </summary>
    public enum GH_RuntimeMessageLevel { Warning, Error }

    /// <summary>
    /// Grasshopper offers further exposure levels such as secondary, tertiary and hidden; this stub
    /// has only primary, so an override can return nothing else.
    /// </summary>
    public enum GH_Exposure { primary }

    /// <summary>The plug-in's identity, found by the host in the plug-in's assembly.</summary>
    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }
        public abstract Bitmap Icon { get; }
        public abstract string Description { get; }
        public abstract Guid Id { get; }
        public abstract string AuthorName { get; }
        public abstract string AuthorContact { get; }
    }

    public interface IGH_Param
    {
        string Name { get; }
        string NickName { get; }
        string Description { get; }
        GH_ParamAccess Access { get; }
        bool Optional { get; set; }
        IList<IGH_Param> Sources { get; }
        void AddSource(IGH_Param source);
        GH_Structure<IGH_Goo> PersistentData { get; }
        void SetPersistentData(params object[] values);
        GH_Structure<IGH_Goo> VolatileData { get; }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree<T>(int index, GH_Structure<T> tree) where T : IGH_Goo;
        bool SetDataTree<T>(int index, DataTree<T> tree);
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public abstract class GH_Component
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        internal GH_Document document;

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected abstract Bitmap Icon { get; }

        /// <summary>The icon the host draws on the canvas.</summary>
        public Bitmap Icon_24x24 => Icon;

        public abstract Guid ComponentGuid { get; }

        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            lock (messages) messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        /// <summary>The messages of that level from the last solve, as the host shows them.</summary>
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            lock (messages) return messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        /// <summary>The document holding this component, else null.</summary>
        public GH_Document OnPingDocument() => document != null && document.Objects.Contains(this) ? document : null;

        /// <summary>Clears the outputs and messages, fills the inputs and solves once; an exception becomes an Error message.</summary>
        public void ComputeData()
        {
            lock (messages) messages.Clear();
            foreach (GH_Param output in Params.Output) output.VolatileData = new GH_Structure<IGH_Goo>();
            foreach (GH_Param input in Params.Input) input.Collect(this);
            try
            {
                // SolveInstance runs once per solve in this stub, item reads take only the first
                // item, and single outputs go to path {0}; Grasshopper instead calls it once per
                // iteration over the matched item and list data and writes outputs to matching
                // branch paths.
                SolveInstance(new GH_DataAccess(this));
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
            }
        }

        public abstract class GH_ParamManager
        {
            private readonly List<IGH_Param> parameters;

            internal GH_ParamManager(List<IGH_Param> target) { parameters = target; }

            public IGH_Param this[int index] => parameters[index];

            private int Add(Type kind, string name, string nickname, string description, GH_ParamAccess access, object defaultValue = null)
            {
                var parameter = new GH_Param(kind, name, nickname, description, access);
                if (defaultValue != null) parameter.SetPersistentData(defaultValue);
                parameters.Add(parameter);
                return parameters.Count - 1;
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(IGH_Goo), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_String), name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool? defaultValue = null) => Add(typeof(GH_Boolean), name, nickname, description, access, defaultValue);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double? defaultValue = null) => Add(typeof(GH_Number), name, nickname, description, access, defaultValue);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_Integer), name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color? defaultValue = null) => Add(typeof(GH_Colour), name, nickname, description, access, defaultValue);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d? defaultValue = null) => Add(typeof(GH_Point), name, nickname, description, access, defaultValue);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane? defaultValue = null) => Add(typeof(GH_Plane), name, nickname, description, access, defaultValue);
            public int AddTransformParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_Transform), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_Curve), name, nickname, description, access);
            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_Surface), name, nickname, description, access);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_Brep), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(IGH_GeometricGoo), name, nickname, description, access);
            public int AddPathParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(typeof(GH_StructurePath), name, nickname, description, access);
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(List<IGH_Param> target) : base(target) { }
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(List<IGH_Param> target) : base(target) { }
        }
    }

    /// <summary>What SolveInstance reads its inputs from and writes its outputs to.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private static readonly GH_Path First = new GH_Path(0);
        private readonly GH_Component component;

        internal GH_DataAccess(GH_Component owner) { component = owner; }

        private List<IGH_Goo> Items(int index) => component.Params.Input[index].VolatileData.Branches.SelectMany(b => b).ToList();

        /// <summary>The goo itself when it is a T, else its cast, else its value when that is a T.</summary>
        private bool TryCast<T>(IGH_Goo goo, out T value)
        {
            if (goo is T same)
            {
                value = same;
                return true;
            }
            if (goo.CastTo(out value)) return true;
            if (goo.ScriptVariable() is T raw)
            {
                value = raw;
                return true;
            }
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            List<IGH_Goo> items = Items(index);
            if (items.Count == 0 || items[0] == null || !TryCast(items[0], out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            List<IGH_Goo> items = Items(index);
            foreach (IGH_Goo goo in items)
                list.Add(goo != null && TryCast(goo, out T value) ? value : default(T));
            return items.Count > 0;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            GH_Structure<IGH_Goo> data = component.Params.Input[index].VolatileData;
            for (int i = 0; i < data.Paths.Count; i++)
                foreach (IGH_Goo goo in data.Branches[i])
                    tree.Append(goo is T item ? item : default(T), data.Paths[i]);
            return tree.DataCount > 0;
        }

        private bool Write(int index, GH_Path path, object data)
        {
            var output = (GH_Param)component.Params.Output[index];
            try
            {
                output.VolatileData.Append(output.Convert(data), path);
                return true;
            }
            catch (InvalidCastException e)
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                output.VolatileData.Append(null, path);
                return false;
            }
        }

        public bool SetData(int index, object data) => Write(index, First, data);

        public bool SetDataList(int index, IEnumerable data) => data != null && data.Cast<object>().Select(item => Write(index, First, item)).ToList().All(ok => ok);

        private bool WriteTree(int index, ITree tree) =>
            tree.Pairs().SelectMany(branch => branch.Value.Cast<object>().Select(item => Write(index, branch.Key, item))).ToList().All(ok => ok);

        public bool SetDataTree<T>(int index, GH_Structure<T> tree) where T : IGH_Goo => WriteTree(index, tree);

        public bool SetDataTree<T>(int index, DataTree<T> tree) => WriteTree(index, tree);
    }

    public class GH_Document : IDisposable
    {
        private bool solving, disposed;

        public List<GH_Component> Objects { get; } = new List<GH_Component>();

        /// <summary>Adds the component; this is its document from then on.</summary>
        public bool AddObject(GH_Component obj, bool update)
        {
            if (disposed) return false;
            Objects.Add(obj);
            obj.document = this;
            return true;
        }

        /// <summary>
        /// Computes the objects in the order they were added. A call from inside a running solution
        /// is ignored, and a solution stops once the document is disposed.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (solving || disposed) return;
            solving = true;
            try
            {
                foreach (GH_Component obj in Objects.ToList())
                {
                    if (disposed) break;
                    obj.ComputeData();
                }
            }
            finally
            {
                solving = false;
            }
        }

        /// <summary>Empties the document; it never solves again.</summary>
        public void Dispose()
        {
            Objects.Clear();
            disposed = true;
        }
    }

    public class GH_DocumentServer
    {
        private readonly List<GH_Document> documents = new List<GH_Document>();

        public void AddDocument(GH_Document document) => documents.Add(document);

        public void RemoveDocument(GH_Document document) => documents.Remove(document);

        public int DocumentCount => documents.Count;
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>A component's input or output, holding the goo of one kind.</summary>
    public class GH_Param : IGH_Param
    {
        private readonly Type kind;

        internal GH_Param(Type kind, string name, string nickname, string description, GH_ParamAccess access)
        {
            this.kind = kind;
            Name = name;
            NickName = nickname;
            Description = description;
            Access = access;
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public GH_ParamAccess Access { get; }
        /// <summary>
        /// Optional is stored but never read in this stub, so an empty required input still lets
        /// SolveInstance run; Grasshopper skips the solve and adds a warning when a required input
        /// collects no data.
        /// </summary>
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public GH_Structure<IGH_Goo> PersistentData { get; private set; } = new GH_Structure<IGH_Goo>();
        public GH_Structure<IGH_Goo> VolatileData { get; internal set; } = new GH_Structure<IGH_Goo>();

        /// <summary>A wire from source to this parameter.</summary>
        public void AddSource(IGH_Param source) => Sources.Add(source);

        /// <summary>Replaces the data typed in by the host; each value becomes this parameter's kind.</summary>
        public void SetPersistentData(params object[] values)
        {
            PersistentData = new GH_Structure<IGH_Goo>();
            foreach (object value in values ?? new object[] { null })
                PersistentData.Append(Convert(value), new GH_Path(0));
        }

        internal IGH_Goo Convert(object value) => GH_Convert.ToKind(kind, value);

        /// <summary>The data at solution time: the sources' output data in order, else the persistent data.</summary>
        internal void Collect(GH_Component owner)
        {
            VolatileData = new GH_Structure<IGH_Goo>();
            IEnumerable<GH_Structure<IGH_Goo>> trees = Sources.Count > 0 ? Sources.Select(s => s.VolatileData) : new[] { PersistentData };
            foreach (GH_Structure<IGH_Goo> tree in trees)
                for (int i = 0; i < tree.Paths.Count; i++)
                    foreach (IGH_Goo goo in tree.Branches[i])
                    {
                        IGH_Goo item = null;
                        try
                        {
                            item = Convert(goo);
                        }
                        catch (InvalidCastException e)
                        {
                            owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                        }
                        VolatileData.Append(item, tree.Paths[i]);
                    }
        }
    }
}
