/*
 * Ranks error severity from 0 to 3, so integer comparison orders by severity.
 */
namespace MiteTec.Model.Enumerations
{
    public enum ErrorSeverity : int
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        CatastrophicFailure = 3
    }
}
