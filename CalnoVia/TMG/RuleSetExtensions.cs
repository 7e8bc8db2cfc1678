/*
 * Maps the integers 1 to 3 directly onto RuleSet; any other value becomes RuleSet.None.
 */
namespace CalnoVia.TMG;

public static class RuleSetExtensions
{
    public static RuleSet ToRuleSet(this int value)
    {
        if (value >= 1 && value <= 3)
            return (RuleSet)value;

        return RuleSet.None;
    }
}
