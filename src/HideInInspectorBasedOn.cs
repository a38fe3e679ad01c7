/*
 * Attribute data for hiding a field in the inspector: a member name and a bool that defaults to
 * true.
 */
using UnityEngine;

public class HideInInspectorBasedOn : PropertyAttribute
{
	public HideInInspectorBasedOn(string name, bool value = true)
	{
		TargetName = name;
		TargetValue = value;
	}

	public string TargetName { get; private set; }
	public bool TargetValue { get; private set; }
}
