/*
 * Base focus flag that subclasses override; here it is a plain settable property.
 */
using UnityEngine;

public class UIFocusGroup : MonoBehaviour
{
	public virtual bool HasFocus { get; set; }
}
