/*
 * Component with no members; adding it to a GameObject has no effect.
 */
using UnityEngine;

public class PS4GamepadManager : MonoBehaviour
{
}
