/*
 * Maps each FriendServices value to the characteristic it trains and to the employee occupation it
 * assigns. Alcoholism and Energy train no characteristic, and any value outside the listed cases
 * throws when its occupation is asked for.
 */
using System;

public static class FriendServicesExtensions
{
	public static Characteristics GetCharacteristics(this FriendServices service)
	{
		if (service == FriendServices.Alcoholism || service == FriendServices.Energy)
		{
			return Characteristics.None;
		}
		// The remaining services are cast by their underlying number, so each must share its value
		// with the matching Characteristics member.
		return (Characteristics)service;
	}

	public static EmployeeOccupations GetOccupation(this FriendServices service)
	{
		switch (service)
		{
		case FriendServices.Strength:
		case FriendServices.Intelligence:
		case FriendServices.Speed:
		case FriendServices.Stealth:
		case FriendServices.Shooting:
		case FriendServices.Negotiation:
			return EmployeeOccupations.Training;
		case FriendServices.Alcoholism:
			return EmployeeOccupations.CuringAlcoholism;
		case FriendServices.Energy:
			return EmployeeOccupations.Resting;
		default:
			throw new Exception("Invalid service: " + service);
		}
	}
}
