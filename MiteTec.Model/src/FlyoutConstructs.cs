/*
 * Declares read-only contracts for flyout menu items and user identity, plus a delegate that
 * returns a bool paired with a string.
 */
using System.Collections.Generic;

namespace MiteTec.Model
{
    public interface IFlyoutMenuItem
    {
        string Id { get; }
        string Description { get; }
        string TooltipText { get; }
    }

    public interface IUserInfo
    {
        string UserName { get; }
        string Name { get; }
    }

    public delegate KeyValuePair<bool, string> DynamicDescriptionRuleDelegate();
}
