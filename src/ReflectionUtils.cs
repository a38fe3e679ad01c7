/*
 * Extension method that uses reflection to copy public members from one object to another,
 * matching them by name. A property or field is copied only when the destination has a public
 * instance member of the same name whose type accepts the source's type. So a string source
 * property fills an object destination property, but not the reverse. Members that fail any check
 * are skipped silently, and a null argument throws before anything is copied.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class ReflectionUtils
{
	public static void ShallowCopy(this object source, object destination)
	{
		if (source == null || destination == null)
		{
			throw new NullReferenceException("Source or/and Destination Objects are null");
		}
		Type destinationType = destination.GetType();
		Type sourceType = source.GetType();
		PropertyInfo[] sourceProperties = sourceType.GetProperties();
		foreach (PropertyInfo sourceProperty in sourceProperties)
		{
			if (!sourceProperty.CanRead)
				continue;
			PropertyInfo destinationProperty = destinationType.GetProperty(sourceProperty.Name);
			if (destinationProperty == null || !destinationProperty.CanWrite)
				continue;
			MethodInfo anySetter = destinationProperty.GetSetMethod(true);
			// A property whose setter is private is skipped even when the getter is public; only a
			// public, non-static setter passes the next check.
			if (anySetter != null && anySetter.IsPrivate)
				continue;
			MethodInfo publicSetter = destinationProperty.GetSetMethod();
			if (publicSetter == null || (publicSetter.Attributes & MethodAttributes.Static) != 0)
				continue;
			if (!destinationProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
				continue;
			destinationProperty.SetValue(destination, sourceProperty.GetValue(source, null), null);
		}
		FieldInfo[] sourceFields = sourceType.GetFields();
		foreach (FieldInfo sourceField in sourceFields)
		{
			FieldInfo destinationField = destinationType.GetField(sourceField.Name);
			if (destinationField == null)
				continue;
			if (!destinationField.FieldType.IsAssignableFrom(sourceField.FieldType))
				continue;
			if ((destinationField.Attributes & FieldAttributes.Public) != FieldAttributes.Public)
				continue;
			if ((destinationField.Attributes & FieldAttributes.Static) == FieldAttributes.Static)
				continue;
			destinationField.SetValue(destination, sourceField.GetValue(source));
		}
	}
}
