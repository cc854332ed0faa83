/*
 * Supplies the components' icons, reading each from an .ico resource embedded in the assembly,
 * named by a fixed prefix plus the property's name. Every property calls Load on each read, so
 * each access opens the resource again and returns a new Icon that the caller owns.
 */
using System.Drawing;

namespace BlocknRoll.Properties
{
    /// <summary>
    /// The components' icons, each a blank placeholder .ico embedded in the assembly under
    /// BlocknRoll.Properties.Icons.
    /// </summary>
    internal static class Resource1
    {
        private static Icon Load(string name)
        {
            // GetManifestResourceStream gives null when no resource has this exact, case-sensitive
            // name, and the Icon constructor then throws; the constructor reads the data in, so
            // disposing the stream on return does not spoil the icon.
            using (var stream = typeof(Resource1).Assembly.GetManifestResourceStream("BlocknRoll.Properties.Icons." + name + ".ico"))
                return new Icon(stream);
        }

        /// <summary>
        /// nameof ties each resource name to its property name, so renaming a property changes the
        /// .ico resource it needs.
        /// </summary>
        internal static Icon AddBlockDefinition => Load(nameof(AddBlockDefinition));
        internal static Icon AddInstanceObject => Load(nameof(AddInstanceObject));
        internal static Icon BlockDefinition => Load(nameof(BlockDefinition));
        internal static Icon BlockInstance => Load(nameof(BlockInstance));
        internal static Icon CreateAttribute => Load(nameof(CreateAttribute));
        internal static Icon CreateVirtualInstance => Load(nameof(CreateVirtualInstance));
        internal static Icon DeconstructAttributes => Load(nameof(DeconstructAttributes));
        internal static Icon GetInstanceId => Load(nameof(GetInstanceId));
        internal static Icon GetLayerByName => Load(nameof(GetLayerByName));
        internal static Icon GetObjectAttributes => Load(nameof(GetObjectAttributes));
        internal static Icon GetUTAvalues => Load(nameof(GetUTAvalues));
        internal static Icon GetUserTexts => Load(nameof(GetUserTexts));
        internal static Icon ModifyAttributes => Load(nameof(ModifyAttributes));
        internal static Icon ModifyUserTexts => Load(nameof(ModifyUserTexts));
        internal static Icon QueryDefinitions => Load(nameof(QueryDefinitions));
        internal static Icon QueryInstances => Load(nameof(QueryInstances));
        internal static Icon RemoveGeoReference => Load(nameof(RemoveGeoReference));
        internal static Icon RemoveInstanceReference => Load(nameof(RemoveInstanceReference));
        internal static Icon SavedBooleanComponent => Load(nameof(SavedBooleanComponent));
        internal static Icon UpdateBlockDefObjects => Load(nameof(UpdateBlockDefObjects));
    }
}
