// Stand-in for RhinoCommon: lets the Grasshopper stand-in turn a surface into its Brep.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Grasshopper")]
