/*
 * A parameterless rule that evaluates to true or false.
 */
namespace MiteTec.Model
{
    public delegate bool SimpleRuleDelegate();
}
