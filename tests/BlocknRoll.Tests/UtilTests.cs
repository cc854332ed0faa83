/*
 * Tests Grasshopper components by running them through helpers inherited from Host and checking
 * their outputs, errors, Rhino selection and Excel files. Components that prompt on the command
 * line get their replies from a redirected Console.In, and anything they print is captured so it
 * can be checked. Excel workbooks are built and read back with EPPlus inside a temporary folder
 * that belongs to one test instance. The Rhino objects used in the selection tests are unit-cube
 * breps added to the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using OfficeOpenXml;
using Rhino.Geometry;
using Xunit;

namespace BlocknRoll.Tests
{
    public class UtilTests : Host
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// folder and files from different tests cannot collide.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public override void Dispose()
        {
            base.Dispose();
            // Recursive delete removes every workbook and CSV file the test wrote, together with
            // the folder itself.
            Directory.Delete(dir, true);
        }

        /// <summary>Solves with the replies typed on the command line; gives what was shown.</summary>
        private static string Typing(string replies, Action solve)
        {
            // The real console streams are saved so the finally block can restore them even if
            // solve throws. Without this, later tests would read leftover replies or print into
            // this test's writer.
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            var shown = new StringWriter();
            // Once the replies run out, StringReader.ReadLine returns null, so an empty string
            // acts as an immediate end of input.
            Console.SetIn(new StringReader(replies));
            Console.SetOut(shown);
            try
            {
                solve();
                // The text is read inside try, so it is taken before the real console is put back.
                return shown.ToString();
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
        }

        /// <summary>
        /// Returns the same component so that callers can check its outputs after the typed run.
        /// </summary>
        private T Typed<T>(string replies, T component, params object[] inputs) where T : GH_Component
        {
            Typing(replies, () => Run(component, inputs));
            return component;
        }

        /// <summary>
        /// Adds a unit cube from the origin to (1,1,1) as a brep and returns its id.
        /// </summary>
        private Guid Box() => Doc.Objects.Add(new BoundingBox(Point3d.Origin, new Point3d(1, 1, 1)).ToBrep(), null);

        /// <summary>
        /// Both false arguments leave out lights and grips. The ids keep the order in which Rhino
        /// reports them, and the tests compare them as ordered lists.
        /// </summary>
        private List<Guid> Selected() => Doc.Objects.GetSelectedObjects(false, false).Select(o => o.Id).ToList();

        /// <summary>A disposed document takes no more objects.</summary>
        private bool GhDisposed() => !Gh.AddObject(new IfNull(), false);

        /// <summary>
        /// Writes cells down column A from row 1, so Workbook("num.xlsx", "S", null, "abc", " 42 ")
        /// leaves A1 empty, puts "abc" in A2 and " 42 " in A3.
        /// </summary>
        private string Workbook(string name, string sheet, params object[] cells)
        {
            string path = Path.Combine(dir, name);
            using (var package = new ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add(sheet);
                for (int i = 0; i < cells.Length; i++)
                    ws.Cells[i + 1, 1].Value = cells[i];
                package.SaveAs(new FileInfo(path));
            }
            return path;
        }

        [Fact]
        public void CreateTreePlacesItemsOnTheirPaths()
        {
            // Paths {0}, {1;2}, {0}: the two items on {0} join one branch in input order, so the
            // tree has only two paths.
            var c = Run(new CreateTree(), new object[] { "a", "b", "c" }, new object[] { new GH_Path(0), new GH_Path(1, 2), new GH_Path(0) });
            var tree = c.Params.Output[0].VolatileData;
            Assert.Equal(new[] { new GH_Path(0), new GH_Path(1, 2) }, tree.Paths);
            Assert.Equal(new object[] { "a", "c" }, tree.get_Branch(new GH_Path(0)).Select(g => g.ScriptVariable()));
            Assert.Equal("b", tree.get_Branch(new GH_Path(1, 2)).Single().ScriptVariable());
        }

        [Fact]
        public void CreateTreeWithUnequalCountsGivesTheError()
        {
            // Two items but only one path, which is the mismatch that produces the error.
            var c = Run(new CreateTree(), new object[] { "a", "b" }, new object[] { new GH_Path(0) });
            Assert.Equal("The number of data items and paths must match.", Errors(c).Single());
            Assert.Empty(Out(c, 0));
        }

        [Fact]
        public void CsvReaderDecodesLinesAsWindows1252()
        {
            string path = Path.Combine(dir, "data.csv");
            // The bytes are "caf", 0xE9, ";1", CR LF, 0x80, "2". CR LF splits the two lines, and
            // the file ends without a newline. In Windows-1252, 0x80 is the euro sign, while in
            // Latin-1 it is a control character, so the expected text tells the two encodings
            // apart.
            File.WriteAllBytes(path, new byte[] { (byte)'c', (byte)'a', (byte)'f', 0xE9, (byte)';', (byte)'1', 13, 10, 0x80, (byte)'2' });
            Assert.Equal(new object[] { "café;1", "€2" }, Out(Run(new CSVreader(), path), 0));
        }

        [Fact]
        public void CsvReaderOnAMissingFileGivesTheError()
        {
            var c = Run(new CSVreader(), Path.Combine(dir, "missing.csv"));
            // The message has the "Erreur : " prefix and names the file.
            Assert.StartsWith("Erreur : ", Errors(c).Single());
            Assert.Contains("missing.csv", Errors(c).Single());
            Assert.Empty(Out(c, 0));
        }

        [Fact]
        public void IfNullIsTrueForNoDataOrOnlyNullsAndFalseForAValue()
        {
            // The first component has no input data, the second has only nulls, and the third has
            // a null plus 0. The 0 still counts as a value.
            var none = Add(new IfNull());
            var nulls = Add(new IfNull(), (object)new object[] { null, null });
            var value = Add(new IfNull(), (object)new object[] { null, 0 });
            // All three are added first and then solved together in one solution.
            Gh.NewSolution(false);
            Assert.Equal(true, Out1(none, 0));
            Assert.Equal(true, Out1(nulls, 0));
            Assert.Equal(false, Out1(value, 0));
        }

        /// <summary>
        /// Runs TextMatchOr with the text and patterns and returns its first output as a bool.
        /// </summary>
        private bool Match(string text, params object[] patterns) => (bool)Out1(Run(new TextMatchOr(), text, patterns), 0);

        [Fact]
        public void TextMatchOrMatchesWholeTextWithWildcard()
        {
            // One matching pattern is enough. "MyWall" fails "Wall*" because the match is tied to
            // the start of the text.
            Assert.True(Match("Wall_01", "Door*", "Wall*"));
            Assert.False(Match("MyWall", "Wall*"));
        }

        [Fact]
        public void TextMatchOrTakesOtherPatternCharactersLiterally()
        {
            // The '.' does not stand for any character, so "axb" fails.
            Assert.False(Match("axb", "a.b"));
            Assert.True(Match("a.b", "a.b"));
        }

        [Fact]
        public void SavedBooleanKeepsHistoryAndFlagsRisingEdges()
        {
            // One component solved four times with true, true, false, true. Output 0 collects all
            // four values. Output 1 traces true (no earlier value), false (true follows true),
            // false, true (true follows false).
            var c = Add(new SavedBooleanComponent());
            var edges = new List<object>();
            foreach (bool b in new[] { true, true, false, true })
            {
                c.Params.Input[0].SetPersistentData(b);
                Gh.NewSolution(false);
                edges.Add(Out1(c, 1));
            }
            Assert.Equal(new object[] { true, true, false, true }, Out(c, 0));
            Assert.Equal(new object[] { true, false, false, true }, edges);
        }

        [Fact]
        public void FirstUseTearsItsDocumentDownOnTheNextSolve()
        {
            // The number of open documents is taken after the first solve, which gives true. The
            // next solve gives false, empties the document and closes it, leaving one document
            // fewer.
            var c = Run(new FirstUse(), 1);
            int open = Instances.DocumentServer.DocumentCount;
            Assert.Equal(true, Out1(c, 0));
            Assert.Contains(c, Gh.Objects);
            Gh.NewSolution(false);
            Assert.Equal(false, Out1(c, 0));
            Assert.Empty(Gh.Objects);
            Assert.Equal(open - 1, Instances.DocumentServer.DocumentCount);
            Assert.True(GhDisposed());
        }

        [Fact]
        public void CloseGhWithGoTrueClosesItsDocument()
        {
            int open = Instances.DocumentServer.DocumentCount;
            Run(new CloseGh(), true);
            Assert.Equal(open - 1, Instances.DocumentServer.DocumentCount);
            Assert.True(GhDisposed());
        }

        [Fact]
        public void CloseGhWithGoFalseLeavesTheDocument()
        {
            int open = Instances.DocumentServer.DocumentCount;
            var c = Run(new CloseGh(), false);
            Assert.Equal(open, Instances.DocumentServer.DocumentCount);
            Assert.Contains(c, Gh.Objects);
            Assert.False(GhDisposed());
        }

        [Fact]
        public void MinimizeWindowMinimisesTheEditor()
        {
            // A real editor window is shown and registered as Instances.DocumentEditor, so the
            // component has a window to minimise.
            var editor = new GH_DocumentEditor();
            try
            {
                editor.Show();
                Application.DoEvents();
                Instances.DocumentEditor = editor;
                Run(new MinimizeWindow());
                // Polls at most 50 times, 100 ms apart, and pumps messages each time, because the
                // state change may only arrive through the message queue.
                for (int i = 0; i < 50 && editor.WindowState != FormWindowState.Minimized; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                }
                Assert.Equal(FormWindowState.Minimized, editor.WindowState);
            }
            finally
            {
                // Cleared before disposal so later tests do not reach a disposed editor.
                Instances.DocumentEditor = null;
                editor.Dispose();
            }
        }

        [Fact]
        public void SelectObjectSelectsExactlyTheListedObjects()
        {
            Guid a = Box(), b = Box(), c = Box();
            // c is selected beforehand. Afterwards only a and b are selected, so the component
            // clears the earlier selection, and the unknown random id does not stop it from
            // reporting completion.
            Doc.Objects.Select(c, true, true, true);
            var s = Run(new SelectObject(), new object[] { a, Guid.NewGuid(), b }, true);
            Assert.Equal(new[] { a, b }, Selected());
            Assert.Equal("Selection complete", Out1(s, 0));
        }

        [Fact]
        public void SelectedObjectsGivesTheSelectedIds()
        {
            // The first box stays unselected. Ids come out as strings in the order in which they
            // were selected.
            Box();
            Guid b = Box(), c = Box();
            Doc.Objects.Select(b, true, true, true);
            Doc.Objects.Select(c, true, true, true);
            Assert.Equal(new object[] { b.ToString(), c.ToString() }, Out(Run(new SelectedObjects(), true), 0));
        }

        [Fact]
        public void SelectInvitePicksTypedIdsThenPreselectedObjects()
        {
            Guid a = Box(), b = Box(), c = Box();
            // One typed line gives three ids separated by spaces. The random one matches nothing,
            // so only a and b end up selected.
            var s = Typed($"{a} {Guid.NewGuid()} {b}\n", new SelectInvite(), true);
            Assert.Equal(true, Out1(s, 0));
            Assert.Equal(new[] { a, b }, Selected());
            // On the second solve the typed id of c is not taken: the selection stays a and b, and
            // the output is still true.
            Typing($"{c}\n", () => Gh.NewSolution(false));
            Assert.Equal(true, Out1(s, 0));
            Assert.Equal(new[] { a, b }, Selected());
        }

        [Fact]
        public void SelectInviteOnEscapeGivesFalse()
        {
            Box();
            var s = Typed("Escape\n", new SelectInvite(), true);
            Assert.Equal(false, Out1(s, 0));
            Assert.Empty(Selected());
        }

        [Fact]
        public void CustomOptionGivesTheTypedPicks()
        {
            // "size=m" shows that both the list name and the value are matched regardless of case,
            // and the blank line ends the input. Traced: Blue is index 2, M is index 1, the
            // missing third list gives 0, and the result is not cancelled.
            var c = Typed("Colour=Blue\nsize=m\n\n", new CustomOption(), new object[] { "Red", "Green", "Blue" }, "Colour", new object[] { "S", "M" }, "Size", null, null, true);
            Assert.Equal(new object[] { 2, 1, 0, false }, Enumerable.Range(0, 4).Select(i => Out1(c, i)));
        }

        [Fact]
        public void CustomOptionOnEscapeIsCancelledWithThePickMadeBefore()
        {
            // Size=Huge gives index 3 and is kept after Escape. The untouched lists stay at 0, and
            // the cancelled output is true.
            var c = Typed("Size=Huge\nEscape\n", new CustomOption(), new object[] { "Red", "Green", "Blue" }, "Colour", new object[] { "Small", "Medium", "Large", "Huge" }, "Size", new object[] { "Steel", "Wood" }, "Material", true);
            Assert.Equal(new object[] { 0, 3, 0, true }, Enumerable.Range(0, 4).Select(i => Out1(c, i)));
        }

        [Fact]
        public void CustomOptionsSwitchedOffOnlyGiveCancelled()
        {
            var three = Add(new CustomOption(), new object[] { "x" }, "A", null, null, null, null, false);
            // CustomOptionX5 takes six list and name pairs plus the switch, 13 inputs in all.
            // Outputs 0 to 5 are the indices and output 6 is the cancelled flag.
            var six = Add(new CustomOptionX5(), new object[] { "x" }, "A", null, null, null, null, null, null, null, null, null, null, false);
            Gh.NewSolution(false);
            Assert.Equal(true, Out1(three, 3));
            Assert.Equal(true, Out1(six, 6));
            // With the switch off, the index outputs carry no data at all, not even 0.
            Assert.All(new[] { Out(three, 0), Out(three, 2), Out(six, 0), Out(six, 5) }, Assert.Empty);
        }

        /// <summary>
        /// Lists A (a, b, c), B (x, y) and C (p, q) are given; the last three pairs are null.
        /// </summary>
        private CustomOptionX5 SixLists(string replies) =>
            Typed(replies, new CustomOptionX5(), new object[] { "a", "b", "c" }, "A", new object[] { "x", "y" }, "B", new object[] { "p", "q" }, "C", null, null, null, null, null, null, true);

        [Fact]
        public void CustomOptionX5GivesTheTypedPicks()
        {
            // The later A=b replaces A=c, so A is 1 and C=q gives 1, while B and the empty lists
            // stay at 0.
            var c = SixLists("C=q\nA=c\nA=b\n\n");
            Assert.Equal(new object[] { 1, 0, 1, 0, 0, 0, false }, Enumerable.Range(0, 7).Select(i => Out1(c, i)));
        }

        [Fact]
        public void CustomOptionX5OnEscapeIsCancelledWithThePicksMadeBefore()
        {
            // Escape stops reading, so "A=c" after it is never applied and A stays at 0.
            var c = SixLists("B=y\nEscape\nA=c\n");
            Assert.Equal(new object[] { 0, 1, 0, 0, 0, 0, true }, Enumerable.Range(0, 7).Select(i => Out1(c, i)));
        }

        [Fact]
        public void CustomOptionX5KeepsEachListsIndexWhenAnEarlierListIsEmpty()
        {
            // B has no items, yet C=q still lands at output 2, so an empty list keeps its own slot
            // instead of shifting later lists down.
            var c = Typed("C=q\n\n", new CustomOptionX5(), new object[] { "a" }, "A", null, "B", new object[] { "p", "q" }, "C", null, null, null, null, null, null, true);
            Assert.Equal(new object[] { 0, 0, 1, 0, 0, 0, false }, Enumerable.Range(0, 7).Select(i => Out1(c, i)));
        }

        [Fact]
        public void ShowEditBoxShowsTitleAndMessageAndGivesTheTypedText()
        {
            var c = new ShowEditBox();
            // The prompt starts with the title, then ": ", then the message. The typed reply keeps
            // its inner space.
            Assert.StartsWith("Room: Name it", Typing("Hall B\n", () => Run(c, "Room", "Name it", true)));
            Assert.Equal("Hall B", Out1(c, 0));
        }

        [Fact]
        public void ShowListBoxShowsTitleAndMessageAndGivesTheTypedPicksAfterDroppingEmptyEntries()
        {
            var c = new ShowListBox();
            // The empty entry never appears in the result; the typed "2, 3" picks L1 and L2.
            Assert.StartsWith("Pick: Levels", Typing("2, 3\n", () => Run(c, "Pick", "Levels", new object[] { "L0", "", "L1", "L2" }, true)));
            Assert.Equal(new object[] { "L1", "L2" }, Out(c, 0));
        }

        [Fact]
        public void ShowListBoxAtTheEndOfInputGivesAnEmptyList()
        {
            // The empty reply means end of input at once, which gives an empty list rather than an
            // error.
            var c = Typed("", new ShowListBox(), "Pick", "Levels", new object[] { "L0", "L1" }, true);
            Assert.Empty(Out(c, 0));
            Assert.Empty(Errors(c));
        }

        [Fact]
        public void XlCreateExcelWritesANewWorkbookWithSheet1()
        {
            string path = Path.Combine(dir, "new.xlsx");
            // Without a template, the new workbook holds a single sheet named Sheet1.
            Assert.Equal(true, Out1(Run(new XL_CreateExcel(), true, path), 0));
            using (var package = new ExcelPackage(new FileInfo(path)))
                Assert.Equal(new[] { "Sheet1" }, package.Workbook.Worksheets.Select(w => w.Name));
        }

        [Fact]
        public void XlCreateExcelCopiesTheTemplateAndLeavesItUnchanged()
        {
            // The template's bytes are kept so the test can show that copying does not rewrite the
            // template.
            string template = Workbook("template.xlsx", "Data", "Title");
            byte[] before = File.ReadAllBytes(template);
            string path = Path.Combine(dir, "copy.xlsx");
            Assert.Equal(true, Out1(Run(new XL_CreateExcel(), true, path, template), 0));
            using (var package = new ExcelPackage(new FileInfo(path)))
                Assert.Equal("Title", package.Workbook.Worksheets["Data"].Cells[1, 1].Value);
            Assert.Equal(before, File.ReadAllBytes(template));
        }

        [Fact]
        public void XlCreateExcelWithABlankPathGivesTheError()
        {
            // A path of only a space is rejected, and the output is false.
            var c = Run(new XL_CreateExcel(), true, " ");
            Assert.Equal("Invalid file path.", Errors(c).Single());
            Assert.Equal(false, Out1(c, 0));
        }

        [Fact]
        public void XlNumFormatTurnsNumericTextIntoGeneralNumbersAndLeavesOtherText()
        {
            // A3 holds the text " 42 " and is then set to the text format "@". After the run it
            // must be the number 42.0 with the General format, with the spaces dropped, while
            // "abc" in A2 stays text.
            string path = Workbook("num.xlsx", "S", null, "abc", " 42 ");
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                package.Workbook.Worksheets["S"].Cells[3, 1].Style.Numberformat.Format = "@";
                package.Save();
            }
            Assert.Equal(true, Out1(Run(new XL_NumFormat(), true, path, "S"), 0));
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var ws = package.Workbook.Worksheets["S"];
                Assert.Equal(42.0, ws.Cells[3, 1].Value);
                Assert.Equal("General", ws.Cells[3, 1].Style.Numberformat.Format);
                Assert.Equal("abc", ws.Cells[2, 1].Value);
            }
        }

        [Fact]
        public void XlNumFormatOnAnUnknownSheetGivesTheError()
        {
            // The workbook only has sheet S, so asking for T fails and the output is false.
            var c = Run(new XL_NumFormat(), true, Workbook("num.xlsx", "S", "1"), "T");
            Assert.Equal("Sheet not found.", Errors(c).Single());
            Assert.Equal(false, Out1(c, 0));
        }
    }
}
