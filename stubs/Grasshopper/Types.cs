// Stand-in for Grasshopper's data types (goo), data trees and conversions, written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        string ToString();
        object ScriptVariable();
        bool CastTo<T>(out T target);
    }

    /// <summary>
    /// Empty in this stub; Grasshopper's interface also carries geometry members such as a bounding
    /// box and transform and morph operations.
    /// </summary>
    public interface IGH_GeometricGoo : IGH_Goo { }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T Value { get; protected set; }

        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract override string ToString();

        public virtual object ScriptVariable() => Value;

        public virtual bool CastTo<Q>(out Q target)
        {
            bool cast = Value is Q;
            target = cast ? (Q)(object)Value : default(Q);
            return cast;
        }
    }

    /// <summary>The goo of a plain value: valid when it holds one, named after the value's type.</summary>
    public abstract class GH_ValueGoo<T> : GH_Goo<T>
    {
        protected GH_ValueGoo(T value) { Value = value; }

        public override bool IsValid => Value != null;
        public override string TypeName => typeof(T).Name;
        public override string TypeDescription => "A " + typeof(T).Name + " value";
        public override IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public override string ToString() => Value?.ToString() ?? "<null>";
    }

    public class GH_String : GH_ValueGoo<string>
    {
        public GH_String(string value) : base(value) { }

        /// <summary>Gives the text, or the Guid it spells.</summary>
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Guid) && Guid.TryParse(Value, out Guid id))
            {
                target = (Q)(object)id;
                return true;
            }
            return base.CastTo(out target);
        }
    }

    public class GH_Boolean : GH_ValueGoo<bool> { public GH_Boolean(bool value) : base(value) { } }

    public class GH_Number : GH_ValueGoo<double>
    {
        public GH_Number(double value) : base(value) { }

        /// <summary>Gives the number, or the nearest int.</summary>
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(int))
            {
                target = (Q)(object)(int)Math.Round(Value);
                return true;
            }
            return base.CastTo(out target);
        }
    }

    public class GH_Integer : GH_ValueGoo<int> { public GH_Integer(int value) : base(value) { } }
    public class GH_Colour : GH_ValueGoo<Color> { public GH_Colour(Color value) : base(value) { } }
    public class GH_Point : GH_ValueGoo<Point3d> { public GH_Point(Point3d value) : base(value) { } }
    public class GH_Plane : GH_ValueGoo<Plane> { public GH_Plane(Plane value) : base(value) { } }
    public class GH_Transform : GH_ValueGoo<Transform> { public GH_Transform(Transform value) : base(value) { } }
    public class GH_StructurePath : GH_ValueGoo<GH_Path> { public GH_StructurePath(GH_Path value) : base(value) { } }
    public class GH_ObjectWrapper : GH_ValueGoo<object> { public GH_ObjectWrapper(object value) : base(value) { } }

    /// <summary>The goo of a piece of geometry; a duplicate holds a copy of it.</summary>
    public class GH_GeometricGoo<T> : GH_ValueGoo<T>, IGH_GeometricGoo where T : GeometryBase
    {
        public GH_GeometricGoo(T value) : base(value) { }

        public override IGH_Goo Duplicate()
        {
            var copy = (GH_GeometricGoo<T>)MemberwiseClone();
            copy.Value = (T)Value?.Duplicate();
            return copy;
        }
    }

    public class GH_Curve : GH_GeometricGoo<Curve> { public GH_Curve(Curve value) : base(value) { } }
    public class GH_Surface : GH_GeometricGoo<Surface> { public GH_Surface(Surface value) : base(value) { } }
    public class GH_Brep : GH_GeometricGoo<Brep> { public GH_Brep(Brep value) : base(value) { } }
}

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        /// <summary>A curve, Brep or surface (an extrusion too) in its own goo, other geometry in a plain geometric goo.</summary>
        public static IGH_GeometricGoo ToGeometricGoo(GeometryBase geometry) =>
            geometry is Curve curve ? new GH_Curve(curve)
            : geometry is Brep brep ? new GH_Brep(brep)
            : geometry is Surface surface ? new GH_Surface(surface)
            : geometry == null ? null : (IGH_GeometricGoo)new GH_GeometricGoo<GeometryBase>(geometry);

        /// <summary>A plain value in the goo of its type, anything else in an object wrapper.</summary>
        internal static IGH_Goo ToGoo(object value)
        {
            switch (value)
            {
                case IGH_Goo goo: return goo;
                case string text: return new GH_String(text);
                case bool b: return new GH_Boolean(b);
                case double d: return new GH_Number(d);
                case int i: return new GH_Integer(i);
                case Color c: return new GH_Colour(c);
                case Point3d p: return new GH_Point(p);
                case Plane p: return new GH_Plane(p);
                case Transform t: return new GH_Transform(t);
                case GH_Path path: return new GH_StructurePath(path);
                case GeometryBase g: return ToGeometricGoo(g);
                default: return value == null ? null : new GH_ObjectWrapper(value);
            }
        }

        /// <summary>
        /// Data entering a parameter whose goo type is kind: a null stays null, a goo of the kind stays
        /// as it is; throws InvalidCastException when the value can't become the kind.
        /// </summary>
        internal static IGH_Goo ToKind(Type kind, object value)
        {
            if (value == null || kind.IsInstanceOfType(value)) return (IGH_Goo)value;
            object raw = value is IGH_Goo goo ? goo.ScriptVariable() : value;
            IGH_Goo wrapped = ToGoo(raw);
            if (raw == null || kind.IsInstanceOfType(wrapped)) return wrapped;
            if (kind == typeof(GH_String)) return new GH_String(raw.ToString());
            if (kind == typeof(GH_Number) && raw is int n) return new GH_Number(n);
            if (kind == typeof(GH_Integer) && raw is double d && d == Math.Round(d)) return new GH_Integer((int)d);
            if (kind == typeof(GH_Brep) && raw is Surface surface) return new GH_Brep(surface.ToBrepInternal());
            throw new InvalidCastException($"Data of type {wrapped.TypeName} could not be converted into {kind.Name}");
        }
    }
}

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IEquatable<GH_Path>
    {
        private readonly int[] indices;

        public GH_Path(params int[] args) { indices = (int[])args.Clone(); }

        public bool Equals(GH_Path other) => other != null && indices.SequenceEqual(other.indices);
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => indices.Aggregate(17, (hash, i) => hash * 31 + i);
        public override string ToString() => "{" + string.Join(";", indices) + "}";
    }

    /// <summary>A tree's branches with their paths, for the stand-in's own copying.</summary>
    internal interface ITree
    {
        IEnumerable<KeyValuePair<GH_Path, IList>> Pairs();
    }

    public class GH_Structure<T> : ITree where T : IGH_Goo
    {
        public IList<GH_Path> Paths { get; } = new List<GH_Path>();
        public IList<List<T>> Branches { get; } = new List<List<T>>();

        /// <summary>Adds the item at the end of the branch at path, making the branch when needed.</summary>
        public void Append(T data, GH_Path path)
        {
            if (get_Branch(path) == null)
            {
                Paths.Add(path);
                Branches.Add(new List<T>());
            }
            get_Branch(path).Add(data);
        }

        public List<T> get_Branch(GH_Path path)
        {
            int index = Paths.IndexOf(path);
            return index < 0 ? null : Branches[index];
        }

        public int DataCount => Branches.Sum(b => b.Count);

        IEnumerable<KeyValuePair<GH_Path, IList>> ITree.Pairs() =>
            Paths.Select((p, i) => new KeyValuePair<GH_Path, IList>(p, Branches[i]));
    }
}

namespace Grasshopper
{
    public class DataTree<T> : ITree
    {
        private readonly List<KeyValuePair<GH_Path, IList>> branches = new List<KeyValuePair<GH_Path, IList>>();

        public void Add(T data, GH_Path path)
        {
            if (!branches.Any(b => b.Key.Equals(path)))
                branches.Add(new KeyValuePair<GH_Path, IList>(path, new List<T>()));
            branches.First(b => b.Key.Equals(path)).Value.Add(data);
        }

        public int BranchCount => branches.Count;

        IEnumerable<KeyValuePair<GH_Path, IList>> ITree.Pairs() => branches;
    }
}
