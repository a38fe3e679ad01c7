/*
 * Draws one map edge between two node images using fillable UI lines. Each FillTowards call takes
 * the next line, cloning the first line when none are left. It fills that line from one end and
 * shows and recolours the node at that end. ClearFills hides the lines used since the last clear
 * and resets the cursor. SetConnection must run before Length, fills or positions are used. Awake
 * marks the starting line and both node images as shown, so the first ClearFills hides them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RouteEdgeObject : MonoBehaviour
{
	[SerializeField]
	public List<Image> Lines;

	private static int RightOrigin = 1;

	private static int LeftOrigin;

	private float length;

	private int startNodeIndex;

	private Image startNode;

	private int endNodeIndex;

	private Image endNode;

	private int currentLine;

	private List<bool> linesActive = new List<bool>();

	private bool startNodeEnabled;

	private bool endNodeEnabled;

	public float Length
	{
		get
		{
			// The length is cached on first read. Zero means "not yet computed", so a zero-length
			// edge recomputes every time.
			if (length == 0f)
			{
				length = Vector3.Distance(startNode.transform.localPosition, endNode.transform.localPosition);
			}
			return length;
		}
	}

	public void SetConnection(int start, Transform startNode, int end, Transform endNode)
	{
		startNodeIndex = start;
		endNodeIndex = end;
		this.startNode = startNode.GetComponent<Image>();
		this.endNode = endNode.GetComponent<Image>();
	}

	public void ClearFills()
	{
		for (int i = 0; i < currentLine; i++)
		{
			if (linesActive[i])
			{
				linesActive[i] = false;
				Lines[i].fillAmount = 0f;
				Lines[i].enabled = false;
			}
		}
		currentLine = 0;
		if (startNodeEnabled)
		{
			startNode.enabled = false;
			startNodeEnabled = false;
		}
		if (endNodeEnabled)
		{
			endNode.enabled = false;
			endNodeEnabled = false;
		}
	}

	public bool Connects(int index)
	{
		if (index != startNodeIndex)
		{
			return index == endNodeIndex;
		}
		return true;
	}

	public Vector3 GetPositionOnEdge(int index, float fill)
	{
		// Fill 1 lands on the named node and 0 on the other one. For example, 0.25 is a quarter of
		// the way from the other end.
		if (index == startNodeIndex)
		{
			return Vector3.Lerp(endNode.transform.localPosition, startNode.transform.localPosition, fill);
		}
		return Vector3.Lerp(startNode.transform.localPosition, endNode.transform.localPosition, fill);
	}

	public void FillTowards(int nodeIndex, float amount, Color color)
	{
		if (currentLine >= Lines.Count)
		{
			AddNewLine();
		}
		// Filling toward the start node grows from the right origin and lights the end node.
		// Otherwise the fill grows from the left and lights the start node.
		if (nodeIndex == startNodeIndex)
		{
			SetBackwardFill(amount, color);
		}
		else
		{
			SetForwardFill(amount, color);
		}
	}

	[ContextMenu("RemoveExtraLines")]
	public void RemoveExtraLines()
	{
		// An editor context-menu helper that keeps only the first line and destroys every clone
		// immediately.
		for (int i = 1; i < Lines.Count; i++)
		{
			Object.DestroyImmediate(Lines[i].gameObject);
		}
		Lines.RemoveRange(1, Lines.Count - 1);
	}

	private void AddNewLine()
	{
		Image image = Lines[0];
		// Clones keep the template's parent and local transform. Their active flag copies the
		// template's enabled state.
		Image item = Object.Instantiate(image, image.transform.parent, false);
		Lines.Add(item);
		linesActive.Add(Lines[0].enabled);
	}

	private void SetForwardFill(float value, Color color)
	{
		if (!linesActive[currentLine])
		{
			Lines[currentLine].enabled = true;
			linesActive[currentLine] = true;
		}
		Lines[currentLine].fillOrigin = LeftOrigin;
		Lines[currentLine].fillAmount = value;
		Lines[currentLine].color = color;
		currentLine++;
		if (!startNodeEnabled)
		{
			startNodeEnabled = true;
			startNode.enabled = true;
		}
		startNode.color = color;
	}

	private void SetBackwardFill(float value, Color color)
	{
		if (!linesActive[currentLine])
		{
			Lines[currentLine].enabled = true;
			linesActive[currentLine] = true;
		}
		Lines[currentLine].fillOrigin = RightOrigin;
		Lines[currentLine].fillAmount = value;
		Lines[currentLine].color = color;
		currentLine++;
		if (!endNodeEnabled)
		{
			endNodeEnabled = true;
			endNode.enabled = true;
		}
		endNode.color = color;
	}

	private void Awake()
	{
		currentLine = Lines.Count;
		startNodeEnabled = true;
		endNodeEnabled = true;
		linesActive.Add(item: true);
	}
}
