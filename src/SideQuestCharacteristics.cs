/// <summary>
/// Side quest characteristics. Each of six stats has levels 1 to 3, so Strength1 is 1 and
/// Negotiation3 is 18.
/// </summary>
public enum SideQuestCharacteristics
{
    None,
    Strength1,
    Strength2,
    Strength3,
    Intelligence1,
    Intelligence2,
    Intelligence3,
    Speed1,
    Speed2,
    Speed3,
    Stealth1,
    Stealth2,
    Stealth3,
    Shooting1,
    Shooting2,
    Shooting3,
    Negotiation1,
    Negotiation2,
    Negotiation3
}
