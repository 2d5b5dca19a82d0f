/*
 * Extra attack effects; None is 0, the enum's default value.
 */
namespace Solrezo.Character
{
    public enum AdditionAttackEffect
    {
        None,
        Burn,
        Poison,
        Lighting,
        Critical,
        Fallback,
        DamageByPercent,
        AdditionDamage
    }
}
