/*
 * Empty abstract base class from which each other model class here derives.
 */
namespace ChargeLookup.Model
{
    public abstract class ObjectBase
    {
    }
}
