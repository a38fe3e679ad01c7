/// <summary>
/// Services a friend can provide: one per stat plus alcoholism and energy, with None at 0.
/// </summary>
public enum FriendServices
{
    None,
	Strength,
	Intelligence,
	Speed,
	Stealth,
	Shooting,
	Negotiation,
	Alcoholism,
	Energy
}
