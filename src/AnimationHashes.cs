using UnityEngine;

/// <summary>
/// Hashes of Animator parameter names shared by the dispatch and report windows; each name must
/// match a parameter in the controllers using it.
/// </summary>
public static class AnimationHashes
{
	public static readonly int Cop = Animator.StringToHash("Cop");

	public static readonly int Next = Animator.StringToHash("Next");

	public static readonly int Play = Animator.StringToHash("Play");

	public static readonly int Sent = Animator.StringToHash("Sent");

	public static readonly int ShowCloseButton = Animator.StringToHash("ShowCloseButton");

	public static readonly int ShowList = Animator.StringToHash("ShowList");

	public static readonly int SuspectAlone = Animator.StringToHash("SuspectAlone");

	public static readonly int SuspectAndCivilian = Animator.StringToHash("SuspectAndCivilian");
}
