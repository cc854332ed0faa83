/*
 * Wraps a Rhino block definition together with a placement transform as Grasshopper goo; Duplicate
 * builds a new wrapper around the same definition object and the same transform values.
 */
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;


namespace BlocknRoll
{
    public class GH_Instance : GH_Goo<InstanceDefinition>
    {
        public Transform Transform { get; private set; }

        public GH_Instance(InstanceDefinition instanceDef, Transform transform)
        {
            Value = instanceDef;
            Transform = transform;
        }

        /// <summary>
        /// Valid only when a definition is set and the transform is not all zeros, so an identity
        /// transform counts as valid.
        /// </summary>
        public override bool IsValid => Value != null && !Transform.IsZero;
        public override string ToString() => $"Virtual Instance of {Value.Name}";

        public override IGH_Goo Duplicate() => new GH_Instance(Value, Transform);

        public override string TypeName => "Instance";
        public override string TypeDescription => "Represents a virtual instance of a Rhino block definition with a transformation";
    }
}
