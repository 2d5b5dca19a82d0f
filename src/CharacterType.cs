/// <summary>
/// Character classes, including All and Material, and the two damage kinds.
/// </summary>
public enum CharacterType
{
    Archer,
    Knight,
    Magic,
    Paladin,
    All,
    Material
}

public enum DamageType
{
    Physical,
    Magical
}
