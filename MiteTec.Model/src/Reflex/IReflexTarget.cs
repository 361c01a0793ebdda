/*
 * A reflex target, identified only by a read-only string Key.
 */
namespace MiteTec.Model.Reflex
{
    public interface IReflexTarget
    {
        string Key { get;  }
    }
}
