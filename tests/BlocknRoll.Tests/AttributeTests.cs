/*
 * Exercises the plug-in's attribute, user-text, layer and material components through the Host
 * base class. Each test fills Doc with objects, layers, materials or document strings, feeds
 * inputs to one or more components, and checks their outputs, errors, warnings and the document
 * state afterwards. Where several components are checked together, all but the last are placed
 * with Add, and outputs are read only after a Run or a NewSolution call. Indices in the assertions
 * assume the document begins with only the Default layer at index 0 and no materials.
 */
using System;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BlocknRoll.Tests
{
    public class AttributeTests : Host
    {
        /// <summary>
        /// Returns its arguments as one array. It serves both as a list-valued input and as the
        /// expected sequence of an output, which Assert.Equal compares item by item.
        /// </summary>
        private static object[] L(params object[] items) => items;

        /// <summary>
        /// Reads its arguments as alternating keys and values, so Uta("a", "1", "b", "2") stores
        /// a=1 and b=2. An odd count throws on the missing last value.
        /// </summary>
        private static ObjectAttributes Uta(params string[] pairs)
        {
            var attributes = new ObjectAttributes();
            for (int i = 0; i < pairs.Length; i += 2) attributes.SetUserString(pairs[i], pairs[i + 1]);
            return attributes;
        }

        /// <summary>
        /// Joins key=value pairs with commas in the order AllKeys lists the keys, so expected
        /// strings also fix that order. Attributes without user strings give an empty string.
        /// </summary>
        private static string UT(ObjectAttributes a) => string.Join(",", a.GetUserStrings().AllKeys.Select(k => k + "=" + a.GetUserString(k)));

        /// <summary>
        /// Plain geometry, not a document object: a one-unit polyline along X from the origin.
        /// </summary>
        private static Curve Line() => new PolylineCurve(new[] { Point3d.Origin, new Point3d(1, 0, 0) });

        private Guid Draw(ObjectAttributes attributes) => Doc.Objects.Add(Line(), attributes);

        private RhinoObject Obj(Guid id) => Doc.Objects.Find(id);

        /// <summary>
        /// Returns the new layer's index. The default parent id leaves the layer at the top level,
        /// so the first layer added after Default gets index 1.
        /// </summary>
        private int AddLayer(string name, Guid parent = default(Guid)) => Doc.Layers.Add(new Layer { Name = name, ParentLayerId = parent });

        /// <summary>
        /// Gives A at index 1 and its child B at index 2, with full path "A::B".
        /// </summary>
        private void AddLayersAB() => AddLayer("B", Doc.Layers[AddLayer("A")].Id);

        [Fact]
        public void CreateAttributeSetsNameLayerColourAndUserTexts()
        {
            Layer walls = Doc.Layers[AddLayer("Walls")];
            // Inputs are name, layer, colour, user-text keys and values. Walls sits at index 1
            // because Default holds 0.
            var a = (ObjectAttributes)Out1(Run(new CreateAttribute(), "Wall", walls, Color.Red, L("a", "b"), L("1", "2")), 0);
            Assert.Equal(("Wall", 1, Color.Red, ObjectColorSource.ColorFromObject), (a.Name, a.LayerIndex, a.ObjectColor, a.ColorSource));
            Assert.Equal("a=1,b=2", UT(a));
        }

        [Fact]
        public void CreateAttributeWithoutColourIsTransparentFromObjectAndUnequalUserTextCountsWarn()
        {
            // Two keys against one value only warn here. CreateUTattributes turns the same
            // mismatch into an error with no output.
            var c = Run(new CreateAttribute(), null, null, null, L("a", "b"), L("1"));
            var a = (ObjectAttributes)Out1(c, 0);
            // The missing colour becomes Transparent, yet the colour source is still the object,
            // and no pair is stored from the mismatched lists.
            Assert.Equal((Color.Transparent, ObjectColorSource.ColorFromObject, ""), (a.ObjectColor, a.ColorSource, UT(a)));
            Assert.Equal("Mismatched keys and values for user text.", Warnings(c).Single());
        }

        [Fact]
        public void CreateUTattributesPairsKeysAndValuesByPosition()
        {
            var c = Run(new CreateUTattributes(), L("k1", "k2"), L("v1", "v2"));
            Assert.Equal("k1=v1,k2=v2", UT((ObjectAttributes)Out1(c, 0)));
        }

        [Fact]
        public void CreateUTattributesWithUnequalCountsGivesTheError()
        {
            var c = Run(new CreateUTattributes(), L("k1", "k2"), L("v1"));
            Assert.Equal("The number of keys must be equal to the number of values.", Errors(c).Single());
            // After the error, output 0 holds no item at all rather than an empty attributes
            // object.
            Assert.Empty(Out(c, 0));
        }

        [Fact]
        public void DeconstructAttributesGivesNameLayerNameColourAndUserTexts()
        {
            AddLayer("Walls");
            var a = Uta("k", "v");
            a.Name = "W";
            a.LayerIndex = 1;
            a.ObjectColor = Color.Blue;
            // Both components are placed first and solved together by the NewSolution call below,
            // before any output is read.
            var c = Add(new DeconstructAttributes(), a);
            var free = Add(new DeconstructAttributes(), new ObjectAttributes());
            Gh.NewSolution(false);
            // The five outputs are name, layer name, colour, key and value. The layer comes back
            // as a name, not the index 1.
            Assert.Equal(L("W", "Walls", Color.Blue, "k", "v"), Enumerable.Range(0, 5).Select(i => Out1(c, i)));
            // Fresh attributes give "No layer", not the name of the Default layer at index 0.
            Assert.Equal("No layer", Out1(free, 1));
        }

        [Fact]
        public void GetObjectAttributesGivesACopyOfTheObjectsAttributes()
        {
            RhinoObject o = Obj(Draw(Uta("k", "v")));
            var a = (ObjectAttributes)Out1(Run(new GetObjectAttributes(), o), 0);
            Assert.Equal("k=v", UT(a));
            // Changing the output leaves the object's own value at "v", so the component hands out
            // a copy.
            a.SetUserString("k", "changed");
            Assert.Equal("v", o.Attributes.GetUserString("k"));
        }

        [Fact]
        public void GetObjectAttributesOfPlainGeometryGivesTheError()
        {
            // A curve never added to the document counts as invalid, so the component errors and
            // outputs nothing.
            var c = Run(new GetObjectAttributes(), Line());
            Assert.Equal("Input is not a valid Rhino object.", Errors(c).Single());
            Assert.Empty(Out(c, 0));
        }

        [Fact]
        public void GetUTAvaluesGivesAValuePerKeyAndNullWhenAbsent()
        {
            // Values follow the requested key order, not the stored order. Keys b, x, a give "2",
            // null for the absent x, then "1": one result per key.
            var c = Run(new GetUTAvalues(), Uta("a", "1", "b", "2"), L("b", "x", "a"));
            Assert.Equal(L("2", null, "1"), Out(c, 0));
        }

        [Fact]
        public void GetUTAvaluesWithoutKeysGivesTheError()
        {
            // A missing keys input is an error, not a request for every value.
            var c = Run(new GetUTAvalues(), Uta("a", "1"));
            Assert.Equal("Failed to collect input data.", Errors(c).Single());
        }

        [Fact]
        public void GetUTattributesGivesEveryKeyAndValue()
        {
            var c = Run(new GetUTattributes(), Uta("a", "1", "b", "2"));
            Assert.Equal(L("a", "b"), Out(c, 0));
            Assert.Equal(L("1", "2"), Out(c, 1));
        }

        [Fact]
        public void GetUserTextsGivesAllPairsOrThoseOfTheKeysGiven()
        {
            RhinoObject o = Obj(Draw(Uta("a", "1", "b", "2")));
            var all = Add(new GetUserTexts(), o);
            var some = Add(new GetUserTexts(), o, L("b", "x"));
            Gh.NewSolution(false);
            // Concatenating output 0 (keys) and output 1 (values) checks both lists and their
            // pairing at once. Without keys, every stored pair comes back.
            Assert.Equal(L("a", "b", "1", "2"), Out(all, 0).Concat(Out(all, 1)));
            // With keys given, the key output echoes them, including the absent x, whose value is
            // null.
            Assert.Equal(L("b", "x", "2", null), Out(some, 0).Concat(Out(some, 1)));
        }

        [Fact]
        public void GetUserTextsWithoutObjectWarns()
        {
            Assert.Equal("No object provided.", Warnings(Run(new GetUserTexts())).Single());
        }

        [Fact]
        public void ModifyAttributesWritesNameLayerColourAndUserTextsToTheObject()
        {
            AddLayer("Walls");
            var a = Uta("b", "2");
            a.Name = "N";
            a.LayerIndex = 1;
            a.ObjectColor = Color.Red;
            Guid id = Draw(Uta("a", "1"));
            // Inputs are the object, the new attributes, and true to write them back.
            var c = Run(new ModifyAttributes(), Obj(id), a, true);
            ObjectAttributes now = Obj(id).Attributes;
            Assert.Equal(true, Out1(c, 0));
            // Name, layer and colour are replaced, but user texts are merged: the object's a=1
            // stays and b=2 is added.
            Assert.Equal(("N", 1, Color.Red, "a=1,b=2"), (now.Name, now.LayerIndex, now.ObjectColor, UT(now)));
        }

        [Fact]
        public void ModifyAttributesWithUpdateFalseGivesFalseAndLeavesTheObject()
        {
            Guid id = Draw(null);
            var c = Run(new ModifyAttributes(), Obj(id), Uta("b", "2"), false);
            // With the write flag false, the output is false and b=2 never reaches the object.
            Assert.Equal(false, Out1(c, 0));
            Assert.Equal("", UT(Obj(id).Attributes));
        }

        [Fact]
        public void ModifyAttributesKeepsColourForZeroAlphaAndLayerForIndexOutsideTable()
        {
            Guid id = Draw(new ObjectAttributes { LayerIndex = 0, ObjectColor = Color.Red });
            // Index 1 is outside a table holding only Default, and the blue has zero alpha.
            var a = new ObjectAttributes { LayerIndex = 1, ObjectColor = Color.FromArgb(0, Color.Blue) };
            var c = Run(new ModifyAttributes(), Obj(id), a, true);
            Assert.Equal(true, Out1(c, 0));
            // Both values are ignored rather than rejected: the output is still true, the layer
            // stays 0 and the colour stays red.
            Assert.Equal((0, Color.Red), (Obj(id).Attributes.LayerIndex, Obj(id).Attributes.ObjectColor));
        }

        [Fact]
        public void ModifyUserTextsMergesIntoTheObjectsUserTexts()
        {
            Guid id = Draw(Uta("a", "1", "b", "2"));
            // Inputs are the object, keys, values, clear flag and write flag. Here b goes from 2
            // to 20, c is added and a is kept.
            var c = Run(new ModifyUserTexts(), Obj(id), L("b", "c"), L("20", "3"), false, true);
            Assert.Equal(true, Out1(c, 0));
            Assert.Equal("a=1,b=20,c=3", UT(Obj(id).Attributes));
        }

        [Fact]
        public void ModifyUserTextsWithUnequalCountsGivesFalseAndLeavesTheObject()
        {
            Guid id = Draw(Uta("a", "1"));
            var c = Run(new ModifyUserTexts(), Obj(id), L("b", "c"), L("2"), false, true);
            // Two keys against one value give false without touching the object.
            Assert.Equal(false, Out1(c, 0));
            Assert.Equal("a=1", UT(Obj(id).Attributes));
        }

        [Fact]
        public void ModifyUserTextsClearsTheOldUserTextsFirstWhenXIsTrue()
        {
            Guid id = Draw(Uta("a", "1", "b", "2"));
            // Single strings serve as one-item lists. With the clear flag true, a and b are
            // removed before c=3 is written.
            Run(new ModifyUserTexts(), Obj(id), "c", "3", true, true);
            Assert.Equal("c=3", UT(Obj(id).Attributes));
        }

        [Fact]
        public void ModifyBlockObjectsAttributesCopiesTheColourOnlyFromColorFromObjectAttributes()
        {
            var red = new ObjectAttributes { ObjectColor = Color.Red, ColorSource = ObjectColorSource.ColorFromObject };
            // Defines block B, with its base point at the origin, holding one line whose colour is
            // red and taken from the object.
            InstanceDefinition d = Doc.InstanceDefinitions[Doc.InstanceDefinitions.Add("B", "", Point3d.Origin, new[] { Line() }, new[] { red })];
            // Reads the member's colour afresh from the document after each run.
            Func<Color> member = () => Obj(d.GetObjectIds()[0]).Attributes.ObjectColor;
            // These attributes do not set ColorSource to ColorFromObject, so the blue is not
            // copied.
            Run(new ModifyBlockObjectsAttributes(), d, new ObjectAttributes { ObjectColor = Color.Blue }, true);
            Assert.Equal(Color.Red, member());
            // With ColorSource set to ColorFromObject, the green reaches the member.
            Run(new ModifyBlockObjectsAttributes(), d, new ObjectAttributes { ObjectColor = Color.Green, ColorSource = ObjectColorSource.ColorFromObject }, true);
            Assert.Equal(Color.Green, member());
        }

        [Fact]
        public void SetDocUTWritesPairsSkippingBlankKeysAndGetDocUTReadsThemAll()
        {
            // The blank key " " is dropped together with its value x.
            var set = Add(new SetDocUT(), L("a", " ", "b"), L("1", "x", "2"), true);
            // Null keys ask for every document string. The expected values need SetDocUT's strings
            // to be in place when GetDocUT reads.
            var get = Run(new GetDocUT(), null, true);
            Assert.Equal((true, true), (Out1(set, 0), Doc.Modified));
            Assert.Equal(L("a", "b", "1", "2"), Out(get, 0).Concat(Out(get, 1)));
        }

        [Fact]
        public void SetDocUTWithUnequalCountsGivesTheErrorAndWritesNothing()
        {
            var c = Run(new SetDocUT(), L("a", "b"), L("1"), true);
            // Matched exactly as emitted, in French, unlike the other components' messages.
            Assert.Equal("Le nombre de clés et de valeurs doit être identique.", Errors(c).Single());
            // Nothing is written: the output is false, the document has no strings and stays
            // unmodified.
            Assert.Equal((false, 0, false), (Out1(c, 0), Doc.Strings.Count, Doc.Modified));
        }

        [Fact]
        public void GetDocUTForAKeyTheDocumentLacksGivesNull()
        {
            Doc.Strings.SetString("a", "1");
            var c = Run(new GetDocUT(), L("a", "zz"), true);
            // The absent key zz is still echoed and gets null as its value.
            Assert.Equal(L("a", "zz", "1", null), Out(c, 0).Concat(Out(c, 1)));
        }

        [Fact]
        public void CreateModifyLayerMakesNestedLayersColoursTheLeafAndAssignsTheMaterial()
        {
            // The material must exist before the layer names it. Its index is kept for the
            // assertion.
            int steel = Doc.Materials.Add(new Material { Name = "Steel" });
            // Slashes split the path, and the result comes back joined with "::".
            var c = Run(new CreateModifyLayer(), "A/B/C", Color.Red, "Steel", true);
            Layer leaf = Doc.Layers[3];
            Assert.Equal(L(true, "A::B::C"), Out(c, 0).Concat(Out(c, 1)));
            // A, B and C take indices 1 to 3 after Default, so the leaf is index 3 of four layers
            // and carries the red and Steel's index.
            Assert.Equal((4, "A::B::C", Color.Red, steel), (Doc.Layers.Count, leaf.FullPath, leaf.Color, leaf.RenderMaterialIndex));
        }

        [Fact]
        public void CreateModifyLayerWithAnUnknownMaterialWarns()
        {
            var c = Run(new CreateModifyLayer(), "A", Color.Red, "Glass", true);
            // An unknown material only warns; the layer is still made and the output is true.
            Assert.Equal("Material 'Glass' not found.", Warnings(c).Single());
            Assert.Equal(true, Out1(c, 0));
        }

        [Fact]
        public void CreateModifyLayerReusesLayersByParentAndColoursOnlyANewLeaf()
        {
            // The first run makes A and A::B, with A::B red. The second finds the same layers and
            // does not recolour them blue.
            Add(new CreateModifyLayer(), "A/B", Color.Red, null, true);
            Add(new CreateModifyLayer(), "A/B", Color.Blue, null, true);
            // A new B is made under the new C rather than reusing A::B, since layers are matched
            // by name and parent.
            var cb = Run(new CreateModifyLayer(), "C/B", Color.Blue, null, true);
            Gh.NewSolution(false);
            Assert.Equal("C::B", Out1(cb, 1));
            Assert.Equal(new[] { "Default", "A", "A::B", "C", "C::B" }, Doc.Layers.Select(l => l.FullPath));
            // Skipping Default: A is black, A::B still red, C black, C::B blue. Parents made along
            // the way get black, and only a newly made leaf is coloured.
            Assert.Equal(new[] { Color.Black, Color.Red, Color.Black, Color.Blue }, Doc.Layers.Skip(1).Select(l => l.Color));
        }

        [Fact]
        public void CreateModifyLayerSkipsEmptyPathPartsAndMakesANewLayerForADeletedOne()
        {
            AddLayersAB();
            // Deletes B at index 2 while its slot stays in the table.
            Doc.Layers.Delete(2, true);
            // Empty parts from the leading, doubled and trailing slashes are skipped, leaving A
            // then B.
            var c = Run(new CreateModifyLayer(), "/A//B/", Color.Red, null, true);
            Assert.Equal(L(true, "A::B"), Out(c, 0).Concat(Out(c, 1)));
            // The deleted B is not reused. A live, red B is added at index 3, and the count of
            // four includes the deleted one.
            Assert.Equal((4, false, Color.Red), (Doc.Layers.Count, Doc.Layers[3].IsDeleted, Doc.Layers[3].Color));
        }

        [Fact]
        public void CreateModifyMaterialCreatesTheMaterial()
        {
            // Inputs are go flag, name, diffuse colour, then transparency 0.25, shine 0.75 and
            // reflectivity 0.5.
            var c = Run(new CreateModifyMaterial(), true, "Steel", Color.Red, 0.25, 0.75, 0.5);
            var m = (Material)Out1(c, 0);
            Assert.Equal(("Steel", Color.Red, 0.25, 0.75, 0.5), (m.Name, m.DiffuseColor, m.Transparency, m.Shine, m.Reflectivity));
            // Output 1 is the success flag. The new material is the document's first, at index 0.
            Assert.Equal((true, 0), (Out1(c, 1), Doc.Materials.Find("Steel", true)));
        }

        [Fact]
        public void CreateModifyMaterialWithGoFalseGivesFalseAndNoMaterial()
        {
            var c = Run(new CreateModifyMaterial(), false, "Steel");
            // Both outputs concatenated give one false: no material on output 0 and false on
            // output 1.
            Assert.Equal(L(false), Out(c, 0).Concat(Out(c, 1)));
            Assert.Equal(-1, Doc.Materials.Find("Steel", true));
        }

        [Fact]
        public void CreateModifyMaterialUpdatesTheExistingMaterialWhoseNameDiffersInCase()
        {
            Doc.Materials.Add(new Material { Name = "Steel", DiffuseColor = Color.Red });
            var m = (Material)Out1(Run(new CreateModifyMaterial(), true, "STEEL", Color.Blue), 0);
            // STEEL matched the existing Steel regardless of case. That material is updated in
            // place, keeping its name and index 0.
            Assert.Equal(("Steel", 0, Color.Blue), (m.Name, m.Index, Doc.Materials[0].DiffuseColor));
        }

        [Fact]
        public void LayerTableGivesEveryLayersFullPath()
        {
            AddLayersAB();
            // Full paths come in table order, with Default first.
            Assert.Equal(L("Default", "A", "A::B"), Out(Run(new LayerTable(), true), 0));
        }

        [Fact]
        public void FindLayerByPathGivesTheLayerOrItsMessage()
        {
            AddLayersAB();
            // C gets index 3 and is deleted at once, so deleted layers are checked as not found.
            Doc.Layers.Delete(AddLayer("C"), true);
            var found = Add(new FindLayerByPath(), "A::B");
            var deleted = Add(new FindLayerByPath(), "C");
            var missing = Run(new FindLayerByPath(), "A::X");
            // A found layer is the table's own Layer object. Failures put a message string on the
            // same output.
            Assert.Same(Doc.Layers[2], Out1(found, 0));
            Assert.Equal("No layer found with the path: C", Out1(deleted, 0));
            Assert.Equal("No layer found with the path: A::X", Out1(missing, 0));
        }

        [Fact]
        public void FindLayerByPathIgnoresCaseAndRefusesABlankPath()
        {
            AddLayersAB();
            // Lower-case a::b still finds A::B.
            var other = Add(new FindLayerByPath(), "a::b");
            var blank = Run(new FindLayerByPath(), " ");
            Assert.Same(Doc.Layers[2], Out1(other, 0));
            // A blank path gives both a message on the output and a separate warning.
            Assert.Equal("Invalid layer path.", Out1(blank, 0));
            Assert.Equal("Please provide a valid full layer path.", Warnings(blank).Single());
        }

        [Fact]
        public void GetLayerByNameGivesTheIndexOrLayerNotFound()
        {
            AddLayersAB();
            var found = Add(new GetLayerByName(), "A::B");
            var missing = Run(new GetLayerByName(), "B");
            // The full path finds B at index 2, but the bare name B does not, giving an error and
            // no output.
            Assert.Equal(2, Out1(found, 0));
            Assert.Equal("Layer not found", Errors(missing).Single());
            Assert.Empty(Out(missing, 0));
        }
    }
}
