// Stand-in for Rhino's command-line prompts and dialogs, written from the plug-in's calls: prompts go to Console.Out, replies come a line at a time from Console.In.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Commands
{
    public enum Result { Success, Cancel }
}

namespace Rhino.Input
{
    public enum GetResult { Cancel, Nothing, Option, Object }
}

namespace Rhino.Input.Custom
{
    public abstract class GetBaseClass
    {
        protected string prompt = "";

        public void SetCommandPrompt(string prompt) { this.prompt = prompt; }

        /// <summary>The next line typed; null for Escape or the end of input.</summary>
        protected static string ReadReply()
        {
            string line = Console.In.ReadLine();
            return line == null || line.Trim().Equals("Escape", StringComparison.OrdinalIgnoreCase) ? null : line.Trim();
        }
    }

    public class CommandLineOption
    {
        internal string Name;
        internal string[] Values;

        public int Index { get; internal set; }
        public int CurrentListOptionIndex { get; internal set; }
    }

    public class GetOption : GetBaseClass
    {
        private readonly List<CommandLineOption> options = new List<CommandLineOption>();
        private CommandLineOption picked;

        /// <summary>Adds a list option; options are numbered from 1 in the order added.</summary>
        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex)
        {
            options.Add(new CommandLineOption { Name = englishOptionName, Values = listValues.ToArray(), Index = options.Count + 1, CurrentListOptionIndex = listCurrentIndex });
            return options.Count;
        }

        /// <summary>Asks until a line "Name=Value" picks an option's value, an empty line ends, or Escape cancels.</summary>
        public GetResult Get()
        {
            while (true)
            {
                Console.Out.WriteLine($"{prompt} ( {string.Join(" ", options.Select(o => o.Name + "=" + o.Values[o.CurrentListOptionIndex]))} ):");
                string line = ReadReply();
                if (line == null) return GetResult.Cancel;
                if (line.Length == 0) return GetResult.Nothing;
                string[] parts = line.Split('=');
                CommandLineOption option = options.FirstOrDefault(o => parts.Length == 2 && o.Name.Equals(parts[0].Trim(), StringComparison.OrdinalIgnoreCase));
                int value = option == null ? -1 : Array.FindIndex(option.Values, v => v.Equals(parts[1].Trim(), StringComparison.OrdinalIgnoreCase));
                if (value >= 0)
                {
                    option.CurrentListOptionIndex = value;
                    picked = option;
                    return GetResult.Option;
                }
                Console.Out.WriteLine($"Unknown option: {line}");
            }
        }

        public CommandLineOption Option() => picked;
    }

    public class GetObject : GetBaseClass
    {
        private List<RhinoObject> objects = new List<RhinoObject>();
        private Commands.Result result = Commands.Result.Cancel;

        public bool GroupSelect { get; set; }

        public int ObjectCount => objects.Count;

        public ObjRef Object(int index) => new ObjRef(objects[index]);

        public Commands.Result CommandResult() => result;

        /// <summary>
        /// Takes the objects already selected, else asks for one line of object ids; fewer than
        /// minimumNumber objects, Escape or the end of input cancel. maximumNumber 0: no limit.
        /// </summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var doc = RhinoDoc.ActiveDoc;
            objects = doc.Objects.GetSelectedObjects(false, false).ToList();
            if (objects.Count == 0)
            {
                Console.Out.WriteLine(prompt + ":");
                string line = ReadReply() ?? "";
                objects = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(text => Guid.TryParse(text, out Guid id) ? doc.Objects.Find(id) : null)
                    .Where(o => o != null).ToList();
            }
            if (maximumNumber > 0) objects = objects.Take(maximumNumber).ToList();
            if (objects.Count < Math.Max(1, minimumNumber)) objects.Clear();
            result = objects.Count > 0 ? Commands.Result.Success : Commands.Result.Cancel;
            return objects.Count > 0 ? GetResult.Object : GetResult.Cancel;
        }
    }
}

namespace Rhino.UI
{
    public static class Dialogs
    {
        /// <summary>Shows the title, message and default text; the next line is the text (false at the end of input).</summary>
        public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
        {
            Console.Out.WriteLine($"{title}: {message} [{defaultText}]");
            text = Console.In.ReadLine();
            return text != null;
        }

        /// <summary>
        /// Shows the items numbered from 1; the next line's numbers pick them, in list order. An empty
        /// line picks none; the end of input gives null.
        /// </summary>
        public static string[] ShowMultiListBox(string title, string message, IList<string> items)
        {
            Console.Out.WriteLine($"{title}: {message}");
            for (int i = 0; i < items.Count; i++)
                Console.Out.WriteLine($"{i + 1}. {items[i]}");
            string line = Console.In.ReadLine();
            if (line == null) return null;
            var numbers = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => int.TryParse(n, out int k) ? k : 0).ToList();
            return items.Where((item, i) => numbers.Contains(i + 1)).ToArray();
        }
    }
}
