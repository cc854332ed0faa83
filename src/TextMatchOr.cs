/*
 * Outputs true when the input text fully matches at least one of a list of patterns, where '*'
 * stands for any run of characters. Each pattern is turned into an anchored regular expression,
 * and the loop stops at the first match.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Text.RegularExpressions;

namespace BlocknRoll
{
    public class TextMatchOr : GH_Component
    {
        public TextMatchOr()
            : base("TextMatchOr", "OrMatchTxt", "Checks if a text matches any pattern in the list with optional wildcard '*'.", "BlocknRoll", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to match", GH_ParamAccess.item);
            pManager.AddTextParameter("Patterns", "Po", "List of patterns to match against, with '*' as a wildcard", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Match", "M", "True if the text matches any of the provided patterns", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string inputText = "";
            List<string> patterns = new List<string>();

            if (!DA.GetData(0, ref inputText))
                return;
            if (!DA.GetDataList(1, patterns))
                return;

            bool isMatch = false;

            foreach (var p in patterns)
            {
                // Escape makes every other character match only itself, so '.', '?' or '(' are not
                // treated as regex syntax. Escape turns '*' into "\*", and that is then swapped
                // for ".*". The ^ and $ require the whole text to match. For example, "a*c"
                // matches "abc" and "ac" but not "abcd". Matching is case-sensitive.
                string pattern = "^" + Regex.Escape(p).Replace(@"\*", ".*") + "$";
                if (Regex.IsMatch(inputText, pattern))
                {
                    isMatch = true;
                    break;
                }
            }

            DA.SetData(0, isMatch);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("E4DC994C-8F19-46FC-A970-C2EA47919FF6"); }
        }
    }
}
