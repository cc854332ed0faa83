/*
 * Exercises the block and document-object components against the live Rhino and Grasshopper
 * documents that Host supplies. Each test first builds definitions and instances directly in Doc
 * through the small helpers below. It then either runs one component, or adds several with Add and
 * solves them together with one Gh.NewSolution call, so accepted and refused cases are checked
 * side by side. Placement is read from the start points of unit polylines and from where
 * transforms send the origin. Refusals are read from a single error message, a false success
 * output and a document left as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BlocknRoll.Tests
{
    public class BlockTests : Host
    {
        /// <summary>
        /// Expected error text shared by AddBlockDefinition and UpdateBlockDefObjects when an
        /// object input holds a plain string.
        /// </summary>
        private const string NotGeometry = "Invalid object input, neither geometry nor block instance.";

        /// <summary>
        /// Unit-length polyline whose start point is (x, y, 0), so a placement can be read back
        /// from Start; for example, Line(3, 2) starts at (3, 2, 0).
        /// </summary>
        private static PolylineCurve Line(double x, double y = 0) => new PolylineCurve(new[] { new Point3d(x, y, 0), new Point3d(x + 1, y, 0) });

        private static Transform Move(double x, double y = 0) => Transform.Translation(new Vector3d(x, y, 0));

        private static ObjectAttributes Named(string name) => new ObjectAttributes { Name = name };

        /// <summary>
        /// The cast throws if the output is not a curve, which fails the test.
        /// </summary>
        private static Point3d Start(object curve) => ((Curve)curve).PointAtStart;

        /// <summary>
        /// Tolerance is 1e-9; the point's text becomes the failure message so the actual position
        /// shows.
        /// </summary>
        private static void Near(Point3d p, double x, double y, double z) => Assert.True(p.DistanceTo(new Point3d(x, y, z)) < 1e-9, p.ToString());

        /// <summary>
        /// Checks a transform only by where it sends the origin, so only its translation is
        /// verified.
        /// </summary>
        private static void Moved(Transform t, double x, double y) => Near(t * Point3d.Origin, x, y, 0);

        /// <summary>
        /// Flattens every branch of the output and demands exactly one item, returning the raw goo
        /// rather than its script value so that a GH_Instance keeps its type.
        /// </summary>
        private static IGH_Goo Goo(GH_Component c, int i) => Assert.Single(c.Params.Output[i].VolatileData.Branches.SelectMany(b => b));

        /// <summary>
        /// Passes only when the component has exactly one error and that error equals the text.
        /// </summary>
        private static void Error(GH_Component c, string text) => Assert.Equal(text, Assert.Single(Errors(c)));

        /// <summary>
        /// Every face must have both its U and V domains equal to [0, t1].
        /// </summary>
        private static void Domains(Brep b, double t1) =>
            Assert.All(b.Faces, f => Assert.Equal((0.0, t1, 0.0, t1), (f.Domain(0).T0, f.Domain(0).T1, f.Domain(1).T0, f.Domain(1).T1)));

        /// <summary>
        /// Adds a definition with its base point at the origin and no per-member attributes, then
        /// fetches it from the table by the index Add returned.
        /// </summary>
        private InstanceDefinition Def(string name, params GeometryBase[] members) =>
            Doc.InstanceDefinitions[Doc.InstanceDefinitions.Add(name, "", Point3d.Origin, members)];

        private Guid Inst(InstanceDefinition def, Transform xform) => Doc.Objects.AddInstanceObject(def.Index, xform, null);

        /// <summary>
        /// Tests count on definition members not being listed here: the virtual-instance test
        /// expects this to be empty while a definition with a member exists.
        /// </summary>
        private IEnumerable<RhinoObject> Objects() => Doc.Objects.GetObjectList(new ObjectEnumeratorSettings { NormalObjects = true });

        [Fact]
        public void AddBlockDefinitionMovesMembersToInsertionPointWithTheirAttributes()
        {
            // The nested block's own member sits at the origin, so only its Move(4) placement
            // matters below.
            var inner = Def("In", Line(0));
            // Inputs are name, objects, attributes paired by position, insertion point and the
            // create switch; outputs are the definition (0) and success (1).
            var c = Run(new AddBlockDefinition(), "B", new object[] { Line(3, 2), new GH_Instance(inner, Move(4)) },
                new object[] { Named("line"), Named("nested") }, new Point3d(1, 2, 0), true);
            Assert.Equal(true, Out1(c, 1));
            var def = (InstanceDefinition)Out1(c, 0);
            Assert.Equal("B", def.Name);
            RhinoObject[] m = def.GetObjects();
            // Members are stored relative to the insertion point: Line(3, 2) starts at (3, 2, 0)
            // and minus (1, 2, 0) gives (2, 0, 0).
            Near(Start(m[0].Geometry), 2, 0, 0);
            var nested = (InstanceObject)m[1];
            Assert.Same(inner, nested.InstanceDefinition);
            // The nested instance's translation (4, 0, 0) less the insertion point (1, 2, 0) gives
            // (3, -2, 0).
            Moved(nested.InstanceXform, 3, -2);
            Assert.Equal(new[] { "line", "nested" }, m.Select(o => o.Attributes.Name));
        }

        [Fact]
        public void AddBlockDefinitionRefusesFalseCreateNonGeometryAndUsedName()
        {
            // The existing "B" makes the later "b" request a name clash, so the name comparison is
            // case-insensitive.
            Def("B", Line(0));
            // Null inputs are left empty by Add; false in the last input turns creation off.
            var off = Add(new AddBlockDefinition(), "C", new object[] { Line(0) }, null, null, false);
            var text = Add(new AddBlockDefinition(), "D", new object[] { Line(0), "text" }, null, null, true);
            var used = Add(new AddBlockDefinition(), "b", new object[] { Line(0) }, null, null, true);
            // Solves all three components at once; each must refuse on its own ground.
            Gh.NewSolution(false);
            Assert.All(new[] { off, text, used }, c => Assert.Equal(false, Out1(c, 1)));
            Error(text, NotGeometry);
            Assert.Null(Out1(used, 0));
            // Only the definition made directly above exists, so none of the three refusals added
            // anything.
            Assert.Single(Doc.InstanceDefinitions);
        }

        [Fact]
        public void MembersStoredFromInsertionPointReturnToWorldThroughInstanceAndShadow()
        {
            // Line(5) with insertion point (5, 0, 0) is stored starting at the origin; the
            // components below are wired to this output rather than typed in.
            var def = Add(new AddBlockDefinition(), "B", new object[] { Line(5) }, null, new Point3d(5, 0, 0), true);
            var vi = Add(new CreateVirtualInstance(), def.Params.Output[0], Move(5));
            var inst = Add(new AddInstanceObject(), vi.Params.Output[0], null, true);
            var shadow = Add(new Shadow(), def.Params.Output[0], Move(5));
            Gh.NewSolution(false);
            Point3d member = Start(((InstanceDefinition)Out1(def, 0)).GetObjects()[0].Geometry);
            Near(member, 0, 0, 0);
            // Applying the placed instance's transform to the stored member brings it back to
            // world (5, 0, 0).
            Near(((InstanceObject)Out1(inst, 0)).InstanceXform * member, 5, 0, 0);
            // Shadow's output 1 is the world-space copy, which must land at the same spot.
            Near(Start(Out1(shadow, 1)), 5, 0, 0);
        }

        [Fact]
        public void AddInstanceObjectPlacesInstancesWithDefaultAttributes()
        {
            var def = Def("B", Line(0));
            // Null attributes mean each instance gets default attributes; the last input is the go
            // switch.
            var c = Run(new AddInstanceObject(), new object[] { new GH_Instance(def, Move(1)), new GH_Instance(def, Move(2)) }, null, true);
            Assert.Equal(true, Out1(c, 1));
            var made = Out(c, 0).Cast<InstanceObject>().ToList();
            Assert.Equal(new[] { 1.0, 2.0 }, made.Select(o => (o.InstanceXform * Point3d.Origin).X));
            // Each instance refers to the given definition and sits on layer index 0.
            Assert.All(made, o => Assert.Equal((def, 0), (o.InstanceDefinition, o.Attributes.LayerIndex)));
            // The document holds exactly these instances, in output order, and nothing else.
            Assert.Equal(made, Objects());
        }

        [Fact]
        public void AddInstanceObjectSharesOneAttributePairsOneEachAndRefusesOtherCounts()
        {
            var def = Def("B", Line(0));
            object[] two = { new GH_Instance(def, Move(1)), new GH_Instance(def, Move(2)) };
            // Three attribute counts against two instances: one is shared by both, two pair up by
            // position, and three is refused.
            var shared = Add(new AddInstanceObject(), two, new object[] { Named("s") }, true);
            var each = Add(new AddInstanceObject(), two, new object[] { Named("a"), Named("b") }, true);
            var other = Add(new AddInstanceObject(), two, new object[] { Named("a"), Named("b"), Named("c") }, true);
            Gh.NewSolution(false);
            Func<GH_Component, IEnumerable<string>> names = c => Out(c, 0).Select(o => ((RhinoObject)o).Attributes.Name);
            Assert.Equal(new[] { "s", "s" }, names(shared));
            Assert.Equal(new[] { "a", "b" }, names(each));
            Error(other, "Mismatched number of instances and attributes.");
            Assert.Equal(false, Out1(other, 1));
            // Two objects each from the shared and paired runs; the mismatched run added none.
            Assert.Equal(4, Objects().Count());
        }

        [Fact]
        public void BlockDefinitionGivesMembersNameAndIds()
        {
            var def = Def("B", Line(0), Line(1));
            var c = Add(new BlockDefinition(), def);
            // A plain string in place of a definition must produce the error below.
            var bad = Add(new BlockDefinition(), "B");
            Gh.NewSolution(false);
            // Outputs are members (0), name (1), definition id as text (2) and member ids as text
            // (3).
            Assert.Equal(def.GetObjects(), Out(c, 0).Cast<RhinoObject>());
            Assert.Equal("B", Out1(c, 1));
            Assert.Equal(def.Id.ToString(), Out1(c, 2));
            Assert.Equal(def.GetObjectIds().Select(id => id.ToString()), Out(c, 3).Cast<string>());
            Error(bad, "Input is not a valid InstanceDefinition.");
        }

        [Fact]
        public void BlockInstanceGivesDefinitionNameTransformAndId()
        {
            var def = Def("B", Line(0));
            Guid id = Inst(def, Move(3));
            // Takes the document object found by id; a bare curve below must be refused.
            var c = Add(new BlockInstance(), Doc.Objects.Find(id));
            var plain = Add(new BlockInstance(), Line(0));
            Gh.NewSolution(false);
            Assert.Same(def, Out1(c, 0));
            Assert.Equal("B", Out1(c, 1));
            // Output 2 is the instance transform, here the Move(3) it was placed with.
            Moved((Transform)Out1(c, 2), 3, 0);
            Assert.Equal(id.ToString(), Out1(c, 3));
            Error(plain, "Input is not an InstanceObject.");
        }

        [Fact]
        public void CreateVirtualInstancePairsDefinitionAndTransformWithoutAddingObjects()
        {
            var def = Def("B", Line(0));
            var c = Add(new CreateVirtualInstance(), def, Move(2));
            // The transform input is left empty, which must raise "Invalid input".
            var missing = Add(new CreateVirtualInstance(), def);
            Gh.NewSolution(false);
            var vi = (GH_Instance)Goo(c, 0);
            Assert.Same(def, vi.Value);
            Moved(vi.Transform, 2, 0);
            // Making a virtual instance adds nothing to the document.
            Assert.Empty(Objects());
            Error(missing, "Invalid input");
        }

        [Fact]
        public void DeconstructVirtualInstanceGivesDefinitionAndTransformBack()
        {
            var def = Def("B", Line(0));
            var c = Run(new DeconstructVirtualInstance(), new GH_Instance(def, Move(0, 4)));
            Assert.Same(def, Out1(c, 0));
            Moved((Transform)Out1(c, 1), 0, 4);
        }

        [Fact]
        public void GetInstanceIdFindsInstanceObjectsOnly()
        {
            Guid id = Inst(Def("B", Line(0)), Move(1));
            // Input is the id as text; one bad string and one id of a plain curve follow.
            var c = Add(new GetInstanceId(), id.ToString());
            var bad = Add(new GetInstanceId(), "not-a-guid");
            var plain = Add(new GetInstanceId(), Doc.Objects.Add(Line(0), null).ToString());
            Gh.NewSolution(false);
            Assert.Equal(id, ((InstanceObject)Out1(c, 0)).Id);
            Error(bad, "Invalid GUID format.");
            // A non-block id gives a warning rather than an error, and a null output.
            Assert.Equal("The object is not an instance of a block.", Assert.Single(Warnings(plain)));
            Assert.Null(Out1(plain, 0));
        }

        [Fact]
        public void ModifyBlockObjectsAttributesAppliesFieldsToEveryMemberOnlyWithGo()
        {
            int layer = Doc.Layers.Add(new Layer { Name = "L" });
            var old = Named("old");
            old.SetUserString("a", "1");
            // Both members share one attributes object carrying name "old" and user string a=1.
            var def = Doc.InstanceDefinitions[Doc.InstanceDefinitions.Add("B", "", Point3d.Origin, new[] { Line(0), Line(1) }, new[] { old, old })];
            // Every field checked at the end is set here, together with user string b=2.
            var given = new ObjectAttributes { Name = "new", LayerIndex = layer, ObjectColor = Color.Red, ColorSource = ObjectColorSource.ColorFromObject, Url = "u" };
            given.SetUserString("b", "2");
            // Run first with go false: the output reports false and the members keep their old
            // names.
            var c = Run(new ModifyBlockObjectsAttributes(), def, given, false);
            Assert.Equal(false, Out1(c, 0));
            Assert.All(def.GetObjects(), o => Assert.Equal("old", o.Attributes.Name));
            // Switching go on and solving again applies the attributes.
            c.Params.Input[2].SetPersistentData(true);
            Gh.NewSolution(false);
            Assert.Equal(true, Out1(c, 0));
            // Listed fields are replaced while user strings are merged: the old "a" stays beside
            // the new "b".
            Assert.All(def.GetObjects().Select(o => o.Attributes), a => Assert.Equal(
                ("new", layer, Color.Red, ObjectColorSource.ColorFromObject, "u", "1", "2"),
                (a.Name, a.LayerIndex, a.ObjectColor, a.ColorSource, a.Url, a.GetUserString("a"), a.GetUserString("b"))));
        }

        [Fact]
        public void QueryDefinitionsAndInstancesListTheDocumentsBlocksOnlyOnUpdate()
        {
            var a = Def("A", Line(0));
            // B holds a reference to A, so A is used both by a document instance and inside
            // another definition.
            var b = Def("B", new InstanceReferenceGeometry(a.Id, Move(1)));
            Guid id = Inst(a, Move(2));
            // A loose curve that the instance query must not list.
            Doc.Objects.Add(Line(0), null);
            var defs = Add(new QueryDefinitions(), true);
            var insts = Add(new QueryInstances(), true);
            var off = new GH_Component[] { Add(new QueryDefinitions(), false), Add(new QueryInstances(), false) };
            Gh.NewSolution(false);
            // Definition names (0) and definitions (1) come out in table order.
            Assert.Equal(new object[] { "A", "B" }, Out(defs, 0));
            Assert.Equal(new object[] { a, b }, Out(defs, 1));
            // Only the one document instance is listed; B's nested reference to A is not a
            // document instance.
            Assert.Equal("A", Out1(insts, 0));
            Assert.Equal(id, ((InstanceObject)Out1(insts, 1)).Id);
            // With the update switch off, both outputs of both queries stay empty.
            Assert.All(off, c => Assert.Empty(Out(c, 0).Concat(Out(c, 1))));
        }

        [Fact]
        public void RemoveGeoReferenceGivesDetachedCopiesAndSkipsBadIds()
        {
            Guid id = Doc.Objects.Add(Line(0), Named("c"));
            // The ids list holds an unparsable string, a real id and an id of no object; only the
            // real one yields output.
            var c = Run(new RemoveGeoReference(), (object)new object[] { "bad", id.ToString(), Guid.NewGuid().ToString() });
            var copy = (Curve)Out1(c, 0);
            Near(copy.PointAtStart, 0, 0, 0);
            // Output 1 carries the source object's attributes.
            Assert.Equal("c", ((ObjectAttributes)Out1(c, 1)).Name);
            copy.Transform(Move(9));
            // Moving the copy leaves the document object at the origin, so the output is not the
            // document's own geometry.
            Near(Start(Doc.Objects.Find(id).Geometry), 0, 0, 0);
        }

        [Fact]
        public void RemoveInstanceReferenceKeepsOnlyInstancesAsVirtualOnes()
        {
            var def = Def("B", Line(0));
            Guid id = Doc.Objects.AddInstanceObject(def.Index, Move(3), Named("i"));
            // The plain curve's id is skipped; only the instance id yields output.
            var c = Run(new RemoveInstanceReference(), (object)new object[] { Doc.Objects.Add(Line(0), null).ToString(), id.ToString() });
            var vi = (GH_Instance)Goo(c, 0);
            Assert.Same(def, vi.Value);
            Moved(vi.Transform, 3, 0);
            Assert.Equal("i", ((ObjectAttributes)Out1(c, 1)).Name);
        }

        [Fact]
        public void RenameBlockDefinitionRenamesWithGo()
        {
            var def = Def("A", Line(0));
            var c = Run(new RenameBlockDefinition(), def, "C", true);
            // Output 0 is a message and output 1 the success flag.
            Assert.Equal("Block renamed to: C", Out1(c, 0));
            Assert.Equal(true, Out1(c, 1));
            Assert.Equal("C", def.Name);
        }

        [Fact]
        public void RenameBlockDefinitionRefusesWithoutGoAndForUsedOrSameName()
        {
            Def("A", Line(0));
            var b = Def("B", Line(0));
            var off = Add(new RenameBlockDefinition(), b, "X", false);
            // "a" clashes with the existing "A", so the comparison is case-insensitive.
            var used = Add(new RenameBlockDefinition(), b, "a", true);
            var same = Add(new RenameBlockDefinition(), b, "B", true);
            Gh.NewSolution(false);
            // With go off, no message is written at all.
            Assert.Empty(Out(off, 0));
            Assert.Equal("A block with the name 'a' already exists.", Out1(used, 0));
            Assert.Equal("The new name is identical to the old one.", Out1(same, 0));
            Assert.All(new[] { off, used, same }, c => Assert.Equal(false, Out1(c, 1)));
            // None of the three refusals renamed B.
            Assert.Equal("B", b.Name);
        }

        [Fact]
        public void ShadowGivesVirtualInstanceAndWorldCopies()
        {
            var def = Def("B", Line(1));
            var c = Run(new Shadow(), def, Move(0, 3));
            Assert.Same(def, ((GH_Instance)Goo(c, 0)).Value);
            // Line(1) moved by (0, 3) starts at (1, 3, 0) in the world copy.
            Near(Start(Out1(c, 1)), 1, 3, 0);
            // The definition member itself stays at (1, 0, 0), so the copy was transformed, not
            // the member.
            Near(Start(def.GetObjects()[0].Geometry), 1, 0, 0);
        }

        [Fact]
        public void ShadowExpandsNestedBlockOneLevelWithItsTransformFirst()
        {
            var inner = Def("In", Line(1));
            var outer = Def("Out", new InstanceReferenceGeometry(inner.Id, Move(5)));
            // A quarter turn about world Z is applied after the nested Move(5).
            var c = Run(new Shadow(), outer, Transform.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
            // The inner start (1, 0, 0) moved by 5 gives (6, 0, 0), and turned 90° gives (0, 6,
            // 0); the reverse order would give (5, 1, 0).
            Near(Start(Out1(c, 1)), 0, 6, 0);
        }

        [Fact]
        public void UpdateBlockDefObjectsReplacesMembersAndRefusesNonGeometry()
        {
            var inner = Def("In", Line(0));
            var def = Def("B", Line(0));
            var kept = Def("K", Line(0));
            Guid[] keptIds = kept.GetObjectIds();
            // Inputs are the definition, its new objects and go; outputs are success (0) and the
            // definition (1).
            var c = Add(new UpdateBlockDefObjects(), def, new object[] { Line(7), new GH_Instance(inner, Move(1)) }, true);
            var bad = Add(new UpdateBlockDefObjects(), kept, new object[] { Line(7), "text" }, true);
            Gh.NewSolution(false);
            Assert.Equal(true, Out1(c, 0));
            Assert.Same(def, Out1(c, 1));
            RhinoObject[] m = def.GetObjects();
            // The new member keeps its world position (7, 0, 0), with no shift by an insertion
            // point.
            Near(Start(m[0].Geometry), 7, 0, 0);
            Assert.Same(inner, ((InstanceObject)m[1]).InstanceDefinition);
            Error(bad, NotGeometry);
            Assert.Equal(false, Out1(bad, 0));
            // The refused update left K's member ids untouched.
            Assert.Equal(keptIds, kept.GetObjectIds());
        }

        [Fact]
        public void PurgeObjectDeletesAndOutputsCopy()
        {
            Guid id = Doc.Objects.Add(Line(2), null);
            RhinoObject o = Doc.Objects.Find(id);
            // Input is the id; unknown ids must be refused.
            var c = Add(new PurgeObject(), id);
            var unknown = Add(new PurgeObject(), Guid.NewGuid());
            Gh.NewSolution(false);
            // Output 0 is a copy of the deleted object's geometry and output 1 the success flag.
            Near(Start(Out1(c, 0)), 2, 0, 0);
            Assert.Equal(true, Out1(c, 1));
            Assert.Null(Doc.Objects.Find(id));
            // A plain delete can be undone, which sets it apart from the purge case below.
            Assert.True(Doc.Objects.Undelete(o));
            Error(unknown, "Object not found.");
            Assert.Equal(false, Out1(unknown, 1));
        }

        [Fact]
        public void PurgeObjectGivesVirtualInstanceForBlockAndNoCopyWhenPurging()
        {
            var def = Def("B", Line(0));
            // An instance object yields a virtual instance of its definition instead of a geometry
            // copy.
            var c = Add(new PurgeObject(), Inst(def, Move(4)));
            RhinoObject p = Doc.Objects.Find(Doc.Objects.Add(Line(0), null));
            // The second input true requests a permanent purge.
            var purge = Add(new PurgeObject(), p.Id, true);
            Gh.NewSolution(false);
            var vi = (GH_Instance)Goo(c, 0);
            Assert.Same(def, vi.Value);
            Moved(vi.Transform, 4, 0);
            Assert.Null(Out1(purge, 0));
            Assert.Equal(true, Out1(purge, 1));
            // Both the instance and the curve are gone from the document.
            Assert.Empty(Objects());
            // A purged object cannot be brought back.
            Assert.False(Doc.Objects.Undelete(p));
        }

        [Fact]
        public void DeleteObjectDeletesById()
        {
            Guid id = Doc.Objects.Add(Line(0), null);
            var c = Add(new DeleteObject(), id);
            // With no id given, the component warns instead of erroring.
            var none = Add(new DeleteObject());
            Gh.NewSolution(false);
            Assert.Equal(true, Out1(c, 1));
            Assert.Null(Doc.Objects.Find(id));
            Assert.Equal("No GUID provided", Assert.Single(Warnings(none)));
        }

        [Fact]
        public void ModifyBrepUVGivesCopyWithFaceDomainsZeroToTwo()
        {
            Brep box = Brep.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(1, 1, 1)));
            var copy = (Brep)Out1(Run(new ModifyBrepUV(), box), 0);
            // Output is a new Brep; the input box is checked below to still have unit domains.
            Assert.NotSame(box, copy);
            Assert.Equal(6, copy.Faces.Count);
            // Each face of the copy is reparameterized to [0, 2] in both directions.
            Domains(copy, 2);
            Domains(box, 1);
        }

        [Fact]
        public void ModifyBrepUVTurnsExtrusionIntoBrepAndPassesOtherGeometry()
        {
            var square = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), new Point3d(0, 0, 0) });
            // An extrusion is handed in as such and must come out as a Brep.
            var extrusion = Add(new ModifyBrepUV(), Extrusion.Create(square, 2, true));
            var other = Add(new ModifyBrepUV(), square);
            Gh.NewSolution(false);
            var brep = (Brep)Out1(extrusion, 0);
            Assert.Equal(6, brep.Faces.Count);
            Domains(brep, 2);
            // Geometry that is neither Brep nor extrusion passes through as the same object.
            Assert.Same(square, Out1(other, 0));
        }
    }
}
