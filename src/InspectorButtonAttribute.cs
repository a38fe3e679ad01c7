/*
 * Attribute data for an inspector button: a button name, a method name, a flag for placing it next
 * to the property, and a width that defaults to 50.
 */
using UnityEngine;

public class InspectorButtonAttribute : PropertyAttribute
{
	public InspectorButtonAttribute(string buttonName, string methodName, bool nextToProperty = false, float width = 50f)
	{
		ButtonName = buttonName;
		MethodName = methodName;
		NextToProperty = nextToProperty;
		Width = width;
	}

	public string ButtonName { get; private set; }
	public string MethodName { get; private set; }
	public bool NextToProperty { get; private set; }
	public float Width { get; private set; }
}
