/*
 * Armor-related buff kinds and the forms a buff value can take.
 */
namespace Solrezo.Base
{
    public enum BuffType
    {
        Armor,
        EnemyArmor,
        ReduceArmor
    }

    public enum BuffValueType
    {
        Percent,
        Real,
        Value,
        Constant,
        PlusNumber
    }
}
