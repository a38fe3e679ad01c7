/*
 * Attribute data that stores a method name as given, for an inspector drawer to use.
 */
using UnityEngine;

public class PropertyChangeAttribute : PropertyAttribute
{
	public PropertyChangeAttribute(string methodName)
	{
		MethodName = methodName;
	}

	public string MethodName { get; private set; }
}
