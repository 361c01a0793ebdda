/*
 * Permission bit flags; OrderingAllowed|ReportingAllowed is 3, and None means neither.
 */
namespace MiteTec.Model.Enumerations
{
    using System;

    [Flags]
    public enum UserPermission
    {
        None = 0,
        OrderingAllowed = 1,
        ReportingAllowed = 2
    }
}
