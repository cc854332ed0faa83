// Stand-in for Rhino's document and its objects, attributes, layers, materials and block definitions, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc : IDisposable
    {
        public static RhinoDoc ActiveDoc { get; private set; }

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; } = new LayerTable();
        public MaterialTable Materials { get; } = new MaterialTable();
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public StringTable Strings { get; } = new StringTable();
        public bool Modified { get; set; }

        private RhinoDoc()
        {
            Objects = new ObjectTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
        }

        /// <summary>Opens a new empty document, with one layer "Default", and makes it the active one.</summary>
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            var doc = new RhinoDoc();
            doc.Layers.Add(new DocObjects.Layer { Name = "Default" });
            return ActiveDoc = doc;
        }

        public DocObjects.ObjectAttributes CreateDefaultAttributes() => new DocObjects.ObjectAttributes { LayerIndex = 0 };

        public void Dispose()
        {
            if (ActiveDoc == this) ActiveDoc = null;
        }
    }

    public static class RhinoApp
    {
        /// <summary>Runs the method at once: the stand-in has a single thread of work.</summary>
        public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource { ColorFromLayer, ColorFromObject }

    public enum ObjectType { None, Curve, Surface, Brep, Extrusion, InstanceReference }

    public class ObjectAttributes
    {
        private NameValueCollection userStrings = new NameValueCollection();

        public string Name { get; set; }
        public int LayerIndex { get; set; } = -1;
        public Color ObjectColor { get; set; } = Color.Empty;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public string Url { get; set; }

        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            userStrings[key] = value;
            return true;
        }

        public string GetUserString(string key) => userStrings[key];

        /// <summary>A copy of the user strings, keys in the order they were set.</summary>
        public NameValueCollection GetUserStrings() => new NameValueCollection(userStrings);

        public bool DeleteUserString(string key)
        {
            bool found = userStrings[key] != null;
            userStrings.Remove(key);
            return found;
        }

        public ObjectAttributes Duplicate()
        {
            var copy = (ObjectAttributes)MemberwiseClone();
            copy.userStrings = GetUserStrings();
            return copy;
        }
    }

    public class Layer
    {
        internal LayerTable table;

        public string Name { get; set; }
        public int Index { get; internal set; } = -1;
        public Guid Id { get; internal set; }
        public Guid ParentLayerId { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool IsDeleted { get; internal set; }
        public int RenderMaterialIndex { get; set; } = -1;

        /// <summary>The names from the root down, joined by "::".</summary>
        public string FullPath
        {
            get
            {
                Layer parent = ParentLayerId == Guid.Empty ? null : table?.FirstOrDefault(l => l.Id == ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }

        internal Layer Copy() => (Layer)MemberwiseClone();
    }

    public class Material
    {
        public string Name { get; set; }
        public Color DiffuseColor { get; set; }
        public double Transparency { get; set; }
        public double Shine { get; set; }
        public double Reflectivity { get; set; }
        public int Index { get; internal set; } = -1;

        internal Material Copy() => (Material)MemberwiseClone();
    }

    public class RhinoObject
    {
        private ObjectAttributes committed, working;

        internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes)
        {
            Document = doc;
            Geometry = geometry;
            committed = attributes.Duplicate();
        }

        internal RhinoDoc Document { get; }
        internal bool IsSelected { get; set; }

        public Guid Id { get; } = Guid.NewGuid();
        public GeometryBase Geometry { get; internal set; }

        /// <summary>The attributes to edit in place; the edits are kept by CommitChanges.</summary>
        public ObjectAttributes Attributes => working ?? (working = committed.Duplicate());

        public ObjectType ObjectType =>
            Geometry is InstanceReferenceGeometry ? ObjectType.InstanceReference
            : Geometry is Brep ? ObjectType.Brep
            : Geometry is Extrusion ? ObjectType.Extrusion
            : Geometry is Surface ? ObjectType.Surface
            : Geometry is Curve ? ObjectType.Curve : ObjectType.None;

        public bool CommitChanges()
        {
            if (working != null) SetAttributes(working);
            return true;
        }

        public void Select(bool on) { IsSelected = on; }

        internal void SetAttributes(ObjectAttributes attributes)
        {
            committed = attributes.Duplicate();
            working = null;
        }

        /// <summary>Drops edits that were never committed, as the document hands out the object anew.</summary>
        internal RhinoObject Fresh()
        {
            working = null;
            return this;
        }

        internal static RhinoObject Create(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes) =>
            geometry is InstanceReferenceGeometry ? new InstanceObject(doc, geometry, attributes) : new RhinoObject(doc, geometry, attributes);
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes) : base(doc, geometry, attributes) { }

        public InstanceDefinition InstanceDefinition =>
            Document.InstanceDefinitions.FindId(((InstanceReferenceGeometry)Geometry).ParentIdefId);

        public Transform InstanceXform => ((InstanceReferenceGeometry)Geometry).Xform;
    }

    public class InstanceDefinition
    {
        internal List<RhinoObject> members = new List<RhinoObject>();

        public Guid Id { get; } = Guid.NewGuid();
        public int Index { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public bool IsDeleted { get; internal set; }

        public Guid[] GetObjectIds() => members.Select(m => m.Id).ToArray();

        public RhinoObject[] GetObjects() => members.ToArray();
    }

    public class ObjectEnumeratorSettings
    {
        public bool IncludeLights { get; set; }
        public bool IncludeGrips { get; set; }
        public bool NormalObjects { get; set; }
        public bool LockedObjects { get; set; }
        public bool HiddenObjects { get; set; }
    }

    /// <summary>A reference to a picked object.</summary>
    public class ObjRef
    {
        private readonly RhinoObject picked;

        internal ObjRef(RhinoObject obj) { picked = obj; }

        public RhinoObject Object() => picked;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable
    {
        private readonly RhinoDoc doc;
        private readonly List<RhinoObject> objects = new List<RhinoObject>();
        private readonly List<RhinoObject> deleted = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc document) { doc = document; }

        /// <summary>Adds a copy of the geometry, with a copy of the attributes (or the defaults).</summary>
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            var obj = RhinoObject.Create(doc, geometry.Duplicate(), attributes ?? doc.CreateDefaultAttributes());
            objects.Add(obj);
            return obj.Id;
        }

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            if (instanceDefinitionIndex < 0 || instanceDefinitionIndex >= doc.InstanceDefinitions.Count) return Guid.Empty;
            return Add(new InstanceReferenceGeometry(doc.InstanceDefinitions[instanceDefinitionIndex].Id, instanceXform), attributes);
        }

        /// <summary>The document's object, or a block member, with that id; null when absent or deleted.</summary>
        public RhinoObject Find(Guid id) =>
            objects.Concat(doc.InstanceDefinitions.SelectMany(d => d.members)).FirstOrDefault(o => o.Id == id)?.Fresh();

        public RhinoObject FindId(Guid id) => Find(id);

        /// <summary>Removes the object from the document; it can be undeleted until it is purged.</summary>
        public bool Delete(Guid objectId, bool quiet)
        {
            deleted.AddRange(objects.Where(o => o.Id == objectId));
            return objects.RemoveAll(o => o.Id == objectId) > 0;
        }

        /// <summary>Removes the object for good, whether deleted or not: it can't be undeleted.</summary>
        public bool Purge(RhinoObject rhinoObject) =>
            objects.RemoveAll(o => o.Id == rhinoObject.Id) + deleted.RemoveAll(o => o.Id == rhinoObject.Id) > 0;

        /// <summary>Puts a deleted, unpurged object back in the document.</summary>
        public bool Undelete(RhinoObject rhinoObject)
        {
            RhinoObject obj = deleted.FirstOrDefault(o => o.Id == rhinoObject.Id);
            if (obj == null) return false;
            deleted.Remove(obj);
            objects.Add(obj);
            return true;
        }

        /// <summary>The document's own objects (block members are not listed); all of them are normal objects.</summary>
        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) =>
            settings.NormalObjects ? objects.ToList() : new List<RhinoObject>();

        /// <summary>The selected objects; the document has no lights and no grips.</summary>
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => objects.Where(o => o.IsSelected).ToList();

        public int UnselectAll()
        {
            var selected = objects.Where(o => o.IsSelected).ToList();
            selected.ForEach(o => o.Select(false));
            return selected.Count;
        }

        public bool Select(Guid objectId, bool select, bool syncHighlight, bool persistentSelect)
        {
            RhinoObject obj = objects.FirstOrDefault(o => o.Id == objectId);
            obj?.Select(select);
            return obj != null;
        }

        /// <summary>The object takes a copy of the attributes.</summary>
        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (obj == null || newAttributes == null) return false;
            obj.SetAttributes(newAttributes);
            return true;
        }
    }

    public class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> layers = new List<Layer>();

        public Layer this[int index] => layers[index];

        public int Count => layers.Count;

        /// <summary>Adds a copy of the layer; -1 for an empty name or an undeleted sibling of the same name.</summary>
        public int Add(Layer layer)
        {
            if (string.IsNullOrEmpty(layer.Name) || layers.Any(l => !l.IsDeleted && l.Name == layer.Name && l.ParentLayerId == layer.ParentLayerId)) return -1;
            Layer added = layer.Copy();
            added.Index = layers.Count;
            added.Id = Guid.NewGuid();
            added.table = this;
            layers.Add(added);
            return added.Index;
        }

        /// <summary>Marks the layer deleted; it stays in the table, as enumerating shows.</summary>
        public bool Delete(int layerIndex, bool quiet)
        {
            // Any index in range is marked deleted here, the current layer included; Rhino refuses
            // to delete the current layer and returns false.
            if (layerIndex < 0 || layerIndex >= layers.Count) return false;
            layers[layerIndex].IsDeleted = true;
            return true;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            layers.FirstOrDefault(l => string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;

        public bool Modify(Layer newSettings, int layerIndex, bool quiet)
        {
            if (layerIndex < 0 || layerIndex >= layers.Count) return false;
            Layer stored = layers[layerIndex];
            // Only the name, parent, color and render material carry over here; in Rhino, Modify
            // takes all of the layer's settings from newSettings.
            stored.Name = newSettings.Name;
            stored.ParentLayerId = newSettings.ParentLayerId;
            stored.Color = newSettings.Color;
            stored.RenderMaterialIndex = newSettings.RenderMaterialIndex;
            return true;
        }

        public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MaterialTable
    {
        private readonly List<Material> materials = new List<Material>();

        public Material this[int index] => materials[index];

        /// <summary>Adds a copy of the material and gives its index.</summary>
        public int Add(Material material)
        {
            Material added = material.Copy();
            added.Index = materials.Count;
            materials.Add(added);
            return added.Index;
        }

        /// <summary>The index of the material of that name, case ignored; -1 when there is none.</summary>
        public int Find(string materialName, bool ignoreDeletedMaterials) =>
            materials.FindIndex(m => string.Equals(m.Name, materialName, StringComparison.OrdinalIgnoreCase));

        public bool Modify(Material newSettings, int materialIndex, bool quiet)
        {
            if (materialIndex < 0 || materialIndex >= materials.Count) return false;
            Material stored = newSettings.Copy();
            stored.Index = materialIndex;
            materials[materialIndex] = stored;
            return true;
        }
    }

    public class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
    {
        private readonly RhinoDoc doc;
        private readonly List<InstanceDefinition> definitions = new List<InstanceDefinition>();

        internal InstanceDefinitionTable(RhinoDoc document) { doc = document; }

        public InstanceDefinition this[int index] => definitions[index];

        internal int Count => definitions.Count;

        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry) =>
            Add(name, description, basePoint, geometry, null);

        /// <summary>
        /// A new definition whose members are the geometry moved so that basePoint becomes the origin,
        /// each with the attributes at its position (else the defaults); -1 for an empty or used name.
        /// </summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null) return -1;
            var definition = new InstanceDefinition { Name = name, Description = description, Index = definitions.Count };
            definition.members = Members(geometry, Transform.Translation(Point3d.Origin - basePoint), attributes?.ToList());
            definitions.Add(definition);
            return definition.Index;
        }

        private List<RhinoObject> Members(IEnumerable<GeometryBase> geometry, Transform toDefinition, List<ObjectAttributes> attributes) =>
            geometry.Select((g, i) =>
            {
                GeometryBase member = g.Duplicate();
                member.Transform(toDefinition);
                return RhinoObject.Create(doc, member, attributes != null && i < attributes.Count ? attributes[i] : doc.CreateDefaultAttributes());
            }).ToList();

        /// <summary>The definition of that name, case ignored; null when there is none.</summary>
        public InstanceDefinition Find(string instanceDefinitionName) =>
            definitions.FirstOrDefault(d => !d.IsDeleted && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));

        internal InstanceDefinition FindId(Guid id) => definitions.FirstOrDefault(d => d.Id == id && !d.IsDeleted);

        public bool Modify(int idefIndex, string newName, string newDescription, bool quiet)
        {
            InstanceDefinition other = Find(newName);
            if (idefIndex < 0 || idefIndex >= definitions.Count || string.IsNullOrEmpty(newName) || (other != null && other.Index != idefIndex)) return false;
            definitions[idefIndex].Name = newName;
            definitions[idefIndex].Description = newDescription;
            return true;
        }

        /// <summary>Replaces the definition's members with the geometry, given in the definition's coordinates.</summary>
        public bool ModifyGeometry(int idefIndex, IEnumerable<GeometryBase> newGeometry)
        {
            if (idefIndex < 0 || idefIndex >= definitions.Count) return false;
            definitions[idefIndex].members = Members(newGeometry, Transform.Identity, null);
            return true;
        }

        public IEnumerator<InstanceDefinition> GetEnumerator() => definitions.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The document's user texts, in the order they were set.</summary>
    public class StringTable
    {
        private readonly NameValueCollection strings = new NameValueCollection();

        public int Count => strings.Count;

        public string GetKey(int i) => strings.GetKey(i);

        public string GetValue(string key) => strings[key];

        public string SetString(string key, string value)
        {
            string previous = strings[key];
            strings[key] = value;
            return previous;
        }
    }
}
