/*
 * Marks an ICD code as an inner node or a leaf.
 */
namespace MiteTec.Model.Enumerations
{
    public enum IcdLevel
    {
        Node,
        Leaf
    }
}
