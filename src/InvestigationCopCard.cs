/*
 * Fills a read-only card from one work item: the cop's portrait, the action's icon and title, and
 * the work item's progress message as the description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationCopCard : MonoBehaviour {
	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI Description;
	[SerializeField] private Image Portrait;
	[SerializeField] private Image ActionIcon;

	public void Initialize(InvestigationWorkItem copInfo) {
		Portrait.sprite = copInfo.Cop.Portrait;
		ActionIcon.sprite = copInfo.ActionIcon;
		this.Title.text = copInfo.Title;
		this.Description.text = copInfo.ProgressMessage;
	}
}
