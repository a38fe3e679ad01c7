using UnityEngine;

/// <summary>
/// Apply to fields to make them not editable
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{}
