/*
 * Static user state whose setters are private and never called here, so values keep their
 * defaults: not signed in, UserId 0, null tag and picture. Both methods do nothing, and the picker
 * callback is never invoked.
 */
using System;
using UnityEngine;

public class XboxOneUserManager : MonoBehaviour
{
	public static Boolean IsSignedIn { get; private set; }

	public static Int32 UserId { get; private set; }

	public static String GamerTag { get; private set; }

	public static Texture2D GamerPicture { get; private set; }

	public static void ShowUserPicker(Action callback)
	{
	}

	public static void InitializeForUser(Int32 userId)
	{
	}

	private static Action userPickerCallback;
}
