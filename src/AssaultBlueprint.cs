/*
 * Drives the entry buttons drawn on an assault blueprint. For TIEASSAULT, until its special
 * objective is complete, every entry is hidden and UpdateVisuals does nothing; otherwise each
 * button is paired with the assault entry at the same index.
 */
using UnityEngine;

public class AssaultBlueprint : MonoBehaviour
{
	public void Initialize(Assault assault)
	{
		this.assault = assault;
		if (assault.Id == "TIEASSAULT" && !assault.SpecialObjectiveCompleted)
		{
			for (int i = 0; i < this.Entries.Length; i++)
			{
				this.Entries[i].gameObject.SetActive(false);
			}
		}
		else
		{
			for (int j = 0; j < this.Entries.Length; j++)
			{
				this.Entries[j].gameObject.SetActive(true);
				// Entries[j] pairs with assault.Entries[j], so the assault needs at least as many
				// entries as there are buttons.
				this.Entries[j].Initialize(assault.Entries[j]);
			}
		}
		if (this.Overlay != null)
		{
			// The optional overlay is shown only once the special objective is completed.
			this.Overlay.SetActive(assault.SpecialObjectiveCompleted);
		}
	}

	public void HideEntries()
	{
		foreach (AssaultEntryButton assaultEntryButton in this.Entries)
		{
			assaultEntryButton.IsVisible = false;
		}
	}

	public void SetToMapBlueprint()
	{
		foreach (AssaultEntryButton assaultEntryButton in this.Entries)
		{
			assaultEntryButton.IsVisible = true;
			assaultEntryButton.SetToMapMode();
		}
	}

	public void ShowEntries()
	{
		foreach (AssaultEntryButton assaultEntryButton in this.Entries)
		{
			assaultEntryButton.IsVisible = true;
		}
		this.UpdateVisuals();
	}

	public void UpdateVisuals()
	{
		if (this.assault.Id == "TIEASSAULT" && !this.assault.SpecialObjectiveCompleted)
		{
			return;
		}
		for (int i = 0; i < this.Entries.Length; i++)
		{
			this.Entries[i].UpdateVisuals();
		}
	}

	[SerializeField]
	public AssaultEntryButton[] Entries;

	[SerializeField]
	private GameObject Overlay;

	private Assault assault;
}
