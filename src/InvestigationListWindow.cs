/*
 * Rebuilds the investigation list each time it is shown, with one item for each investigation that
 * can be worked on. Opening an item closes this window and shows the investigation screen, whose
 * close callback shows this list again. Closing the window directly returns to the affairs screen
 * instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationListWindow : BaseWindowSingleton<InvestigationListWindow>
{
	[SerializeField] private InvestigationListItem InvestigationTemplate;
	[SerializeField] private Transform ListRoot;

	public void Show()
	{
		// Clears items from the previous Show so that entries are not duplicated.
		foreach (Transform child in ListRoot)
			Destroy(child.gameObject);

		var investigations = GameManager.State.Investigations.Items;

		foreach (var investigation in investigations)
		{
			if (investigation.CanBeWorkedOn)
			{
				AddInvestigationItem(investigation);
			}
		}

		Open();
	}

	private void AddInvestigationItem(Investigation investigation)
	{
		var item = Instantiate(InvestigationTemplate);
		item.transform.SetParent(ListRoot);
		item.transform.localScale = Vector3.one;
		item.Initialize(investigation, this);
	}

	public void OpenInvestigaion(Investigation investigation)
	{
		// Clicks are ignored until the window's open transition has completed.
		if (!CompletelyOpen)
			return;

		InvestigationScreen.Instance.Show(investigation, null, () => { Show(); }, true);
		// Calls base.Close rather than the override, so the affairs screen is not opened on the
		// way to the investigation.
		base.Close();
	}

	public override void Close()
	{
		AffairsScreen.Instance.Open();
		base.Close();
	}
}
