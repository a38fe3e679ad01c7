/*
 * Cup of physical tabs whose count changes one tab at a time. AddTabs and RemoveTabs only queue
 * amounts; Update applies one queued change every 0.1 s, with additions before removals. Each
 * addition spawns a random tab prefab, and each removal floats a tab upward and destroys it.
 * SetInitialCount must run first to hide the surplus pre-placed tabs and set the starting count.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TabsInACup : MonoBehaviour
{
	public int TabsToAdd
	{
		get;
		private set;
	}

	public int TabsToRemove
	{
		get;
		private set;
	}

	[SerializeField]
	private Rigidbody[] Tabs;

	[SerializeField]
	private Rigidbody[] TabPrefabs;

	[SerializeField]
	private Transform TabSpawnPoint;

	[SerializeField]
	private TextMeshProUGUI TabCount;

	public bool ShowTodayCount
	{
		get;
		set;
	}

	public int TodayCount
	{
		get;
		private set;
	}

	/// <summary>
	/// Highest index of a pre-placed tab that is still visible; removals consume these from the top
	/// down.
	/// </summary>
	private int lastInitialActiveTab;

	private int count;

	private float timeSinceLastChange;

	private bool updateCountText = true;

	/// <summary>
	/// Tabs spawned at runtime; these are removed before any pre-placed tab.
	/// </summary>
	private List<Rigidbody> newTabs = new List<Rigidbody>();

	public void Show()
	{
		// The first tab's parent is used as the container that holds all pre-placed tabs.
		Tabs[0].transform.parent.gameObject.SetActive(true);
		TabCount.gameObject.SetActive(true);
	}

	public void Hide()
	{
		Tabs[0].transform.parent.gameObject.SetActive(false);
		TabCount.gameObject.SetActive(false);
	}

	public void SetInitialCount(int tabs)
	{
		for (int i = tabs; i < Tabs.Length; i++)
		{
			Tabs[i].gameObject.SetActive(false);
		}

		// With 10 pre-placed tabs, tabs = 5 gives index 4 and tabs = 12 gives index 9, so the
		// count can exceed the visible tabs.
		lastInitialActiveTab = Mathf.Min(tabs, Tabs.Length) - 1;

		count = tabs;
		TodayCount = 0;

		updateCountText = true;
		UpdateCountText();
	}

	public void AddTabs(int count)
	{
		TabsToAdd += count;
		updateCountText = true;
	}

	/// <summary>
	/// Passing false suppresses count-label updates until AddTabs or SetInitialCount turns them
	/// back on.
	/// </summary>
	public void RemoveTabs(int count, bool updateCountText)
	{
		TabsToRemove += count;

		this.updateCountText = updateCountText;
	}

	private void Update()
	{
		timeSinceLastChange += Time.deltaTime;
		// The timer only resets on a change, so the first change after an idle period happens at
		// once.
		if (timeSinceLastChange < 0.1f)
		{
			return;
		}

		if (TabsToAdd > 0)
		{
			count++;
			TodayCount++;

			AddNewTab();
			TabsToAdd--;

			timeSinceLastChange = 0.0f;
			UpdateCountText();
		}
		else if (TabsToRemove > 0)
		{
			// Removing from an empty cup discards the rest of the queued removals.
			if (count == 0)
			{
				TabsToRemove = 0;
				TodayCount = 0;
			}
			else
			{
				RemoveLastTab();
				TabsToRemove--;
				count--;

				if (TodayCount > 0)
				{
					TodayCount--;
				}

				timeSinceLastChange = 0.0f;
				UpdateCountText();
			}
		}
	}

	private void UpdateCountText()
	{
		if (!updateCountText)
		{
			return;
		}

		if (ShowTodayCount == true)
		{
			TabCount.text = TodayCount.ToString();
		}
		else
		{
			TabCount.text = count.ToString();
		}
	}

	/// <summary>
	/// Flips the pre-placed tab order, which changes which tabs are removed first.
	/// </summary>
	[ContextMenu("Reverse")]
	private void Reverse()
	{
		for (int i = 0; i < Tabs.Length / 2; i++)
		{
			Rigidbody tab = Tabs[i];
			Tabs[i] = Tabs[Tabs.Length - 1 - i];
			Tabs[Tabs.Length - 1 - i] = tab;
		}
	}

	private void AddNewTab()
	{
		DayEndTabsScreen.PlayTabTouch();

		Rigidbody Tab = Instantiate(TabPrefabs[Random.Range(0, TabPrefabs.Length)]);
		Tab.transform.position = TabSpawnPoint.position + Random.insideUnitSphere * 0.2f;
		Tab.transform.rotation = Random.rotation;
		Tab.angularVelocity = Random.insideUnitSphere;
		Tab.velocity = Vector3.down;
		newTabs.Add(Tab);
	}

	private void RemoveLastTab()
	{
		DayEndTabsScreen.PlayTabTouch();

		Rigidbody tab = null;
		if (newTabs.Count > 0)
		{
			tab = newTabs.PopItem();
		}
		else
		{
			// When no tab is left to animate, the caller still decrements count; only the visual
			// is skipped.
			if (lastInitialActiveTab < 0)
			{
				return;
			}

			tab = Tabs[lastInitialActiveTab];
			lastInitialActiveTab--;
		}

		StartCoroutine(TabRemoveCoroutine(tab));
	}

	private IEnumerator TabRemoveCoroutine(Rigidbody tab)
	{
		// Gravity is turned off and a constant upward acceleration of 10 is applied, so the tab
		// rises for 2 s before it is destroyed.
		tab.useGravity = false;
		float time = 0.0f;
		while (time < 2.0f)
		{
			tab.AddForce(Vector3.up * 10.0f, ForceMode.Acceleration);
			yield return null;
			time += Time.deltaTime;
		}

		Destroy(tab.gameObject);
	}
}
