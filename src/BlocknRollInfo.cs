/*
 * Supplies the assembly information Grasshopper shows for this plugin: its name and a fixed Id,
 * with a null icon and empty description and author fields.
 */
using System;
using Grasshopper.Kernel;

namespace BlocknRoll
{
    public class BlocknRollInfo : GH_AssemblyInfo
    {

        public override string Name  => "BlocknRoll";

        public override System.Drawing.Bitmap Icon  => null;

        public override string Description => "";

        public override Guid Id => new Guid("442c99dc-ec22-4e78-9849-793d97da3783");

        public override string AuthorName => "";

        public override string AuthorContact => "";
    }
}
