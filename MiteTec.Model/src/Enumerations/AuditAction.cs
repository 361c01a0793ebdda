/*
 * Names the auditable user actions. Each carries a Description attribute as display text, and
 * None's is empty.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
    public enum AuditAction
    {
        [Description("")]
        None,
        [Description("View Report")]
        ViewReport,
        [Description("Save Report")]
        SaveReport,
        [Description("Logon")]
        UserLogon,
        [Description("Authorization")]
        UserAuthorization

    }
}
