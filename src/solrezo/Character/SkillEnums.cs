/*
 * Skill classification: when it acts, its shape or buff form, and whether it targets enemies or
 * heroes.
 */
namespace solrezo.Character
{
    public enum SkillKind
    {
        Active,
        Passive,
        BuffInTime
    }

    public enum SkillType
    {
        Line,
        CycleAoe,
        BulfAll,
        BulfOne,
        Aura,
        AOEBuyTime,
        SELF_BUFF
    }

    public enum SkillTarget
    {
        Enemy,
        Hero
    }
}
