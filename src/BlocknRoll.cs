/*
 * Grasshopper components for the BlocknRoll tab that reshape data, build and read Rhino object
 * attributes, wrap and unwrap block definitions with transforms, read text files, show a
 * command-line option picker, and look up objects, layers and document user text. Each class
 * stands alone: Grasshopper calls RegisterInputParams and RegisterOutputParams once to build its
 * sockets, then SolveInstance reads inputs by socket index, checks them, and writes outputs by the
 * same indexes. Most components that touch the model use RhinoDoc.ActiveDoc, so they work on
 * whichever Rhino document is active when the solution runs. FirstUse is the only class that keeps
 * state between solves.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Text;
using System.Collections.Specialized;
using OfficeOpenXml;

namespace BlocknRoll
{
    /// <summary>
    /// Groups a flat list of items into a tree, placing each item on the branch named by the path
    /// at the same list position.
    /// </summary>
    public class CreateTree : GH_Component
    {
        public CreateTree()
            : base("Create Tree", "CreateTree", "Organizes a list of data into a structured DataTree using specified paths.", "BlocknRoll", "Data")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "List of data to organize into a tree", GH_ParamAccess.list);
            pManager.AddPathParameter("Paths", "P", "Corresponding paths for each item", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Structured DataTree output", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Items and paths are paired by index, so item i goes to path i. For example, data [a, b,
        /// c] with paths {0}, {1}, {0} gives branch {0} holding a then c, and branch {1} holding b,
        /// because Append adds to the end of a branch that already exists.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var dataList = new List<IGH_Goo>();
            var pathsList = new List<GH_Path>();

            // If either input has no data, the solve stops before any output is set.
            if (!DA.GetDataList(0, dataList)) return;
            if (!DA.GetDataList(1, pathsList)) return;

            // A length mismatch would leave items without a path or paths without an item, so the
            // component reports an error instead of guessing a pairing.
            if (dataList.Count != pathsList.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The number of data items and paths must match.");
                return;
            }

            var outputTree = new GH_Structure<IGH_Goo>();

            for (int i = 0; i < dataList.Count; i++)
            {
                var path = pathsList[i];
                // An item whose path is null is skipped, so it is left out of the tree and the
                // tree can hold fewer items than the input.
                if (path == null) continue;

                outputTree.Append(dataList[i], path);
            }

            // The whole tree is set on one tree-access output, so Grasshopper passes it on as one
            // structure rather than looping the component per branch.
            DA.SetDataTree(0, outputTree);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("91AA3715-1462-4B2C-AC85-8CC74BD32207");
    }
    /// <summary>
    /// Builds one ObjectAttributes object whose user text holds the given key/value pairs, matched
    /// by list position.
    /// </summary>
    public class CreateUTattributes : GH_Component
    {
        public CreateUTattributes()
            : base("CreateUTattributes", "CreateUTA", "Creates user text attributes from provided keys and values", "BlocknRoll", "Attributes")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "List of keys", GH_ParamAccess.list);
            pManager.AddTextParameter("Values", "V", "List of values", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("User Text Attributes", "Uta", "Created user text attributes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> keys = new List<string>();
            List<string> values = new List<string>();

            if (!DA.GetDataList(0, keys) || !DA.GetDataList(1, values))
                return;

            // Keys and values are paired by index, so the lists must be the same length or no
            // attributes are made.
            if (keys.Count != values.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The number of keys must be equal to the number of values.");
                return;
            }

            // A fresh ObjectAttributes starts with default layer, color and name, so only the user
            // strings added below differ from the defaults.
            ObjectAttributes attr = new ObjectAttributes();
            for (int i = 0; i < keys.Count; i++)
            {
                // Pairs are written in list order, so if a key appears twice the later value is
                // the one left on the attributes.
                attr.SetUserString(keys[i], values[i]);
            }

            // The attributes go out as a generic item, which DeconstructAttributes can take back
            // as its input.
            DA.SetData(0, attr);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("091EAA17-F461-4E51-B9BF-C0E4DB596ED6");
    }
    /// <summary>
    /// Pairs a block definition with a transform into a GH_Instance, a block placement that lives
    /// only in Grasshopper and is not added to the Rhino document.
    /// </summary>
    public class CreateVirtualInstance : GH_Component
    {
        public CreateVirtualInstance()
          : base("CreateVirtualInstance", "Vinst",
            "Creates a virtual instance of a block with a given transformation",
            "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Block Definition", "D", "The block definition to instantiate", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "T", "Transformation to apply to the block instance", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Virtual Instance", "Vi", "The virtual block instance created", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            InstanceDefinition blockDef = null;
            Transform transform = Transform.Identity;

            // Both inputs must be present; the identity default for the transform is overwritten
            // by the input and never used on its own.
            if (!DA.GetData(0, ref blockDef) || !DA.GetData(1, ref transform))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input");
                return;
            }

            // GetData can succeed and still give null, so the definition is checked separately
            // before it is wrapped.
            if (blockDef == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid block definition");
                return;
            }

            // DeconstructVirtualInstance reads this pair back through the Value and Transform
            // properties.
            GH_Instance blockInstance = new GH_Instance(blockDef, transform);

            DA.SetData(0, blockInstance);
        }

        protected override System.Drawing.Bitmap Icon
        {
            // The icon comes from the assembly's embedded resources and is turned into a bitmap
            // each time Grasshopper asks for it.
            get { return BlocknRoll.Properties.Resource1.CreateVirtualInstance.ToBitmap(); }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("2023EB74-1EF0-4738-A36F-483503221A64"); }
        }
    }
    /// <summary>
    /// Reads a text file line by line and outputs each line as one string; it does not split lines
    /// into fields.
    /// </summary>
    public class CSVreader : GH_Component
    {
        public CSVreader()
            : base("CSVreader", "CSVread", "Reads a CSV file and outputs its content while handling special characters.", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File Path", "F", "Path to the CSV file", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("CSV Content", "C", "Content of the CSV file", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = string.Empty;
            if (!DA.GetData(0, ref filePath)) return;

            List<string> lines = new List<string>();
            // The file bytes are decoded with the Windows-1252 code page, so accented characters
            // saved in that code page come through as the right characters.
            Encoding encoding = Encoding.GetEncoding("Windows-1252");

            try
            {
                // The using block closes the file even when reading throws, so the file is not
                // left locked after an error.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(filePath, encoding))
                {
                    string line;
                    // ReadLine strips the line ending and returns null at end of file, so each
                    // physical line becomes one list item; a quoted field that holds a line break
                    // therefore spans two items.
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }

                // Output is set only after the whole file has been read, so a failure partway
                // through gives no lines at all, only the error message.
                DA.SetDataList(0, lines);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Erreur : " + ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("A569A1F3-255E-4527-B9FC-FC4F623C1797");
    }
    /// <summary>
    /// Shows a Rhino command-line prompt with up to three list options and outputs which entry the
    /// user picked in each list.
    /// </summary>
    public class CustomOption : GH_Component
    {
        public CustomOption()
            : base("CustomOption", "CustomOp", "Allows user to select options from lists", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("List 1", "L1", "First list of options", GH_ParamAccess.list);
            pManager.AddTextParameter("Name 1", "N1", "Name of the first list", GH_ParamAccess.item);
            pManager.AddTextParameter("List 2", "L2", "Second list of options", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddTextParameter("Name 2", "N2", "Name of the second list", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddTextParameter("List 3", "L3", "Third list of options", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager.AddTextParameter("Name 3", "N3", "Name of the third list", GH_ParamAccess.item);
            pManager[5].Optional = true;
            pManager.AddBooleanParameter("OnOff", "O", "Enable or disable the option selection", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index 1", "I1", "Index of the selected option from List 1", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 2", "I2", "Index of the selected option from List 2", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index 3", "I3", "Index of the selected option from List 3", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Cancelled", "C", "True if the operation was cancelled", GH_ParamAccess.item);
        }

        /// <summary>
        /// The prompt blocks the solution until the user ends it, and it runs again on every solve
        /// while OnOff is true.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> list1 = new List<string>();
            string name1 = "";
            List<string> list2 = new List<string>();
            string name2 = "";
            List<string> list3 = new List<string>();
            string name3 = "";
            bool onOff = false;

            // List 1, Name 1 and OnOff are required; without any of them the solve stops with no
            // outputs set.
            if (!DA.GetDataList(0, list1)) return;
            if (!DA.GetData(1, ref name1)) return;
            if (!DA.GetData(6, ref onOff)) return;

            // The second and third lists and names are optional and their results are not checked,
            // so a missing input leaves an empty list or an empty name.
            DA.GetDataList(2, list2);
            DA.GetData(3, ref name2);
            DA.GetDataList(4, list3);
            DA.GetData(5, ref name3);

            // When disabled, no prompt is shown and only Cancelled is set, to true; the three
            // index outputs get no value.
            if (!onOff)
            {
                DA.SetData(3, true);
                return;
            }

            // Indexes start at 0, matching the initial selection passed to each option below, so a
            // list the user never clicks reports its first entry.
            int optionIndex1 = 0;
            int optionIndex2 = 0;
            int optionIndex3 = 0;
            bool cancelled = false;

            // GetOption is used only for its option buttons; each click changes the current entry
            // of a list option.
            Rhino.Input.Custom.GetOption go = new Rhino.Input.Custom.GetOption();
            go.SetCommandPrompt("Please select options");

            // An empty list adds no option, because a list option needs at least one entry.
            // AddOptionList gives each option's index; a list left out keeps 0, which no option
            // has.
            int option1 = 0, option2 = 0, option3 = 0;
            if (list1.Count > 0)
            {
                // The last argument is the entry shown as current when the prompt opens.
                option1 = go.AddOptionList(name1, list1.ToArray(), 0);
            }

            if (list2.Count > 0)
            {
                option2 = go.AddOptionList(name2, list2.ToArray(), 0);
            }

            if (list3.Count > 0)
            {
                option3 = go.AddOptionList(name3, list3.ToArray(), 0);
            }

            // Each option click returns GetResult.Option and the loop asks again; any other
            // result, such as Enter or Escape, ends the loop and keeps the last picks. Escape
            // (GetResult.Cancel) also sets Cancelled.
            Rhino.Input.GetResult result;
            while ((result = go.Get()) == Rhino.Input.GetResult.Option)
            {
                // Option() is the option the user just clicked; the null check guards the read of
                // its Index.
                var selectedOption = go.Option();
                if (selectedOption != null)
                {
                    // Each pick goes to the output of the list whose option it is.
                    if (selectedOption.Index == option1)
                        optionIndex1 = selectedOption.CurrentListOptionIndex;
                    if (selectedOption.Index == option2)
                        optionIndex2 = selectedOption.CurrentListOptionIndex;
                    if (selectedOption.Index == option3)
                        optionIndex3 = selectedOption.CurrentListOptionIndex;
                }
            }
            // Cancelled is true only for Escape; Enter or any other ending gives false while still
            // returning the picks made so far.
            cancelled = result == Rhino.Input.GetResult.Cancel;

            // The indexes are zero-based positions in the input lists, so an index can be used to
            // pick the item from the same list.
            DA.SetData(0, optionIndex1);
            DA.SetData(1, optionIndex2);
            DA.SetData(2, optionIndex3);
            DA.SetData(3, cancelled);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("4CE2E33E-9E18-4804-82A0-1A1EC6BA52EC");
    }
    /// <summary>
    /// Splits an ObjectAttributes into name, layer name, object color and its user text keys and
    /// values.
    /// </summary>
    public class DeconstructAttributes : GH_Component
    {
        public DeconstructAttributes()
            : base("DeconstructAttributes", "DeAttr", "Deconstructs object attributes into name, layer, user text keys and values", "BlocknRoll", "Attributes")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Attributes", "A", "Attributes to deconstruct", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "The name of the object", GH_ParamAccess.item);
            pManager.AddTextParameter("Layer", "L", "The layer of the object", GH_ParamAccess.item);
            pManager.AddColourParameter("Color", "C", "The color of the object", GH_ParamAccess.item);
            pManager.AddTextParameter("UserText Keys", "K", "Keys of the UserText", GH_ParamAccess.list);
            pManager.AddTextParameter("UserText Values", "V", "Values of the UserText", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            ObjectAttributes attributes = null;

            // No input and a null input are told apart by the two checks, with a different error
            // message for each.
            if (!DA.GetData(0, ref attributes))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No attributes provided.");
                return;
            }

            if (attributes == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Attributes are null.");
                return;
            }

            string name = attributes.Name;
            // The layer index is looked up in the active document's layer table, and the layer's
            // short Name is returned, not its full path; a negative index gives the text "No
            // layer".
            string layer = attributes.LayerIndex >= 0 ? RhinoDoc.ActiveDoc.Layers[attributes.LayerIndex].Name : "No layer";
            // ObjectColor is the color stored on the attributes, which is not always the color
            // shown on screen when the color source is set to the layer or the parent.
            System.Drawing.Color color = attributes.ObjectColor;

            List<string> keys = new List<string>();
            List<string> values = new List<string>();

            // Keys and values are filled in the same loop, so position i in both outputs belongs
            // to the same user string.
            NameValueCollection userStrings = attributes.GetUserStrings();
            if (userStrings != null)
            {
                foreach (string key in userStrings.AllKeys)
                {
                    keys.Add(key);
                    values.Add(userStrings[key]);
                }
            }

            DA.SetData(0, name);
            DA.SetData(1, layer);
            DA.SetData(2, color);
            DA.SetDataList(3, keys);
            DA.SetDataList(4, values);
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.DeconstructAttributes.ToBitmap();
        public override Guid ComponentGuid => new Guid("D3AC96A6-C36C-435C-B71C-A06EC5B129AD");
    }
    /// <summary>
    /// Unpacks a GH_Instance made by CreateVirtualInstance into its block definition and its
    /// transform.
    /// </summary>
    public class DeconstructVirtualInstance : GH_Component
    {
        public DeconstructVirtualInstance()
          : base("DeconstructVirtualInstance", "DeVI",
            "Extract definition and transform from a Virtual Instance",
            "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Virtual Instances", "VI", "List of virtual instances to be baked", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Definition", "D", "Definition of the block instance", GH_ParamAccess.item);
            pManager.AddTransformParameter("Instance Transform", "T", "Transform of the block instance", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Instance instance = null;
            // With no input the solve stops before either output is set.
            if (!DA.GetData(0, ref instance)) 
                return;

            // Value holds the block definition and Transform the placement, the same pair given to
            // the GH_Instance constructor.
            InstanceDefinition definition = instance.Value;
            Transform transform = instance.Transform;

            DA.SetData(0, definition);
            DA.SetData(1, transform);
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("ED245131-283A-4AAC-A797-3B2E73D8E0CD");
    }
    /// <summary>
    /// Removes one object from the active Rhino document by its id and reports whether Rhino
    /// deleted it.
    /// </summary>
    public class DeleteObject : GH_Component
    {
        public DeleteObject()
            : base("DeleteObject", "DelObj", "Deletes an object from Rhino document by its GUID", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Object ID", "O", "GUID of the object to delete", GH_ParamAccess.item);
            // Purge defaults to false, so the component can run with only an id connected.
            pManager.AddBooleanParameter("Purge", "P", "If true, purges the object permanently", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Virtual Object", "V", "The virtual geometry of the deleted object (if not purged)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Deleted", "R", "Returns true if the object was deleted", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Guid objId = Guid.Empty;

            // A missing id gives a warning rather than an error, and neither output is set.
            if (!DA.GetData(0, ref objId))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No GUID provided");
                return;
            }

            // Delete returns false when no object in the active document has this id or Rhino
            // cannot delete it, and that result goes straight to the Deleted output.
            bool deleted = RhinoDoc.ActiveDoc.Objects.Delete(objId, false);
            DA.SetData(1, deleted);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("C78FC4BE-4117-4970-B7D5-62C514823423");
    }
    /// <summary>
    /// Finds a layer in the active document by its full nested path and outputs the Layer, or a
    /// text message when it cannot.
    /// </summary>
    public class FindLayerByPath : GH_Component
    {
        public FindLayerByPath()
          : base("Find Layer", "FindLayer",
              "Finds a Rhino layer by its full path", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Full Layer Path", "L", "Full path of the layer to find", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is generic so it can carry either a Layer or a string explaining why none
            // was found.
            pManager.AddGenericParameter("Layer", "Out", "Found Layer object or message", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string layerPath = "";

            // An empty or whitespace path is treated like a missing input: a warning plus a
            // message string on the output.
            if (!DA.GetData(0, ref layerPath) || string.IsNullOrWhiteSpace(layerPath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please provide a valid full layer path.");
                DA.SetData(0, "Invalid layer path.");
                return;
            }

            // ActiveDoc can be null when no Rhino document is open, which is checked before the
            // layer table is used.
            var doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No active Rhino document found.");
                DA.SetData(0, "No active Rhino document.");
                return;
            }

            Rhino.DocObjects.Layer foundLayer = FindLayerByFullPath(doc.Layers, layerPath);

            if (foundLayer == null)
            {
                // Not finding the layer only writes a message to the output; no runtime warning is
                // raised.
                DA.SetData(0, $"No layer found with the path: {layerPath}");
                return;
            }

            DA.SetData(0, foundLayer);
        }

        /// <summary>
        /// Scans every layer in table order and returns the first one that matches, or null when
        /// none does.
        /// </summary>
        private Rhino.DocObjects.Layer FindLayerByFullPath(Rhino.DocObjects.Tables.LayerTable layers, string fullPath)
        {
            foreach (var layer in layers)
            {
                // The match is on the full nested path, not the short name, so a bare child name
                // only matches a layer that sits at the root; a deleted layer never matches.
                if (!layer.IsDeleted && layer.FullPath.Equals(fullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return layer;
                }
            }
            return null;
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("C84C5A85-1E4B-4331-9BBC-3D97AF3F0AE4");
    }
    /// <summary>
    /// Outputs true on the first solve of this component instance and false on every later one.
    /// </summary>
    public class FirstUse : GH_Component
    {
        /// <summary>
        /// Set to true when the component is constructed and never read from or written to the
        /// file, so a new or reloaded component starts at true again.
        /// </summary>
        private bool isFirstUse = true;
        public FirstUse()
            : base("FirstUse", "FU", "true if first use, false otherwise","BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Input", "In", "Input parameter of any type", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("First Use", "Fu", "True if this is the first time the component has been run", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object inputValue = null;
            // The input value is not used; connecting it only makes the component solve again when
            // upstream data changes.
            DA.GetData(0, ref inputValue); // Accepte n'importe quel type

            // The flag is output before it changes, so the first solve sends true and the next
            // ones send false.
            DA.SetData(0, isFirstUse);

            // On every solve after the first, the component takes the Grasshopper document that
            // contains it, removes all its objects, runs a new solution, takes it out of the
            // document server and disposes it.
            if (!isFirstUse)
            {
                var doc = this.OnPingDocument();
                // A component that is not inside a document has nothing to clear, so the solve
                // ends there.
                if (doc == null) return;

                doc.Objects.Clear();
                doc.NewSolution(false);
                Grasshopper.Instances.DocumentServer.RemoveDocument(doc);
                doc.Dispose();
            }
            else
            {
                isFirstUse = false;
            }
        }

        protected override System.Drawing.Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("7E0EF1B6-ABF6-463F-85AB-E7B28149AAEA");
    }
    /// <summary>
    /// Reads document-level user text (the document's Strings table) from the active Rhino
    /// document, either every entry or only the requested keys.
    /// </summary>
    public class GetDocUT : GH_Component
    {
        public GetDocUT()
            : base("GetDocUT", "GetDocUT", "Reads User Texts from the current Rhino document", "BlocknRoll", "Attributes")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The key filter is optional; leaving it empty selects every entry in the table.
            pManager.AddTextParameter("k", "k", "Optional list of keys to filter the User Texts", GH_ParamAccess.list);
            pManager[0].Optional = true;
            pManager.AddBooleanParameter("Go", "Go", "Exécuter la mise à jour", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("K", "K", "User Text Keys", GH_ParamAccess.list);
            pManager.AddTextParameter("V", "V", "User Text Values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> keys = new List<string>();
            DA.GetDataList(0, keys);

            bool run = false;
            // The read runs only while Go is true; when Go is false or missing, both outputs are
            // left unset.
            if (!DA.GetData(1, ref run)) return;
            if (!run) return;

            var doc = RhinoDoc.ActiveDoc;

            List<string> outputKeys = new List<string>();
            List<string> outputValues = new List<string>();

            // With no filter, every entry is read by position: GetKey(i) gives the key and
            // GetValue looks up its value, so K and V stay in step.
            if (keys.Count == 0)
            {
                for (int i = 0; i < doc.Strings.Count; i++)
                {
                    string key = doc.Strings.GetKey(i);
                    string value = doc.Strings.GetValue(key);
                    outputKeys.Add(key);
                    outputValues.Add(value);
                }
            }
            else
            {
                // Each requested key is echoed to K even when the document has no value for it, so
                // K and V keep the same length and order as the input; a key asked for twice
                // appears twice.
                foreach (string key in keys)
                {
                    outputKeys.Add(key);
                    string userText = doc.Strings.GetValue(key);
                    outputValues.Add(userText);
                }
            }

            DA.SetDataList(0, outputKeys);
            DA.SetDataList(1, outputValues);
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("F9E3C7AD-10B0-4008-8144-18401469032B");
    }
    /// <summary>
    /// Looks up a Rhino object by id text and outputs it only when it is a block instance.
    /// </summary>
    public class GetInstanceId : GH_Component
    {
        public GetInstanceId()
            : base("GetInstance", "GetInst", "Get instance object with it Guid", "BlocknRoll", "Blocks")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Guid", "G", "GUID of the Rhino object", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("I", "Instance", "The retrieved block instance", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string idStr = string.Empty;
            if (!DA.GetData(0, ref idStr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No input provided.");
                return;
            }

            // Guid.TryParse accepts the usual text forms of a GUID, with or without hyphens or
            // braces; any other text gives an error and a null output.
            if (!Guid.TryParse(idStr, out var id))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid GUID format.");
                // Setting null clears anything left on the output from an earlier solve.
                DA.SetData(0, null);
                return;
            }

            // Only the active document is searched, so an id from another open document is
            // reported as not found.
            var rhinoObject = RhinoDoc.ActiveDoc.Objects.Find(id);
            if (rhinoObject == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No object found with the given GUID.");
                DA.SetData(0, null);
                return;
            }

            // The pattern match both tests the type and gives the InstanceObject to output.
            if (!(rhinoObject is InstanceObject instance))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The object is not an instance of a block.");
                DA.SetData(0, null);
                return;
            }

            DA.SetData(0, instance);
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.GetInstanceId.ToBitmap();

        /// <summary>
        /// Primary exposure puts the component in the first group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("00060fc4-f31d-4919-8412-35b31ce80420");
    }
    /// <summary>
    /// Looks up a layer in the active document by its full path and outputs its index in the layer
    /// table.
    /// </summary>
    public class GetLayerByName : GH_Component
    {
        public GetLayerByName()
            : base("Get Layer By Name", "GetLayer", "Gets the layer object by its full path name", "BlocknRoll", "Attributes")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Layer Name", "LN", "Full path name of the layer", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Layer", "L", "The layer object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = string.Empty;

            if (!DA.GetData(0, ref name)) return;

            // The second argument is the value FindByFullPath returns when no layer has this path,
            // so -1 means not found.
            int layerIndex = RhinoDoc.ActiveDoc.Layers.FindByFullPath(name, -1);

            if (layerIndex == -1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Layer not found");
                return;
            }

            // The output is the layer's integer index, not a Layer object; index 0 is a valid
            // layer.
            DA.SetData(0, layerIndex);
        }

        protected override System.Drawing.Bitmap Icon => BlocknRoll.Properties.Resource1.GetLayerByName.ToBitmap();

        public override Guid ComponentGuid => new Guid("84B2FF12-42CD-4EC8-BA37-DF5C4DBE5041");
    }
}
