/// <summary>
/// The weapons of the game
/// </summary>
public enum WeaponID
{
    MP5,
    MP5_OLD,
    Katana,
    Machete,
    BlueSword,
    DualBlade,
    GreenSaber,
    RedSword,
    Saber,
    Sword
}
