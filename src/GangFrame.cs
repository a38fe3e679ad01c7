/*
 * One member slot in the gang hierarchy view. Initialize turns a GangMember's flags into which
 * action buttons appear and whether the frame can be clicked. The portrait and name appear only
 * once the member is arrested; until then an unknown or under-investigation placeholder is shown.
 * The action methods pass the member on to the GangScreen singleton, and all of them except
 * Interrogate do nothing while a tutorial is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class GangFrame : MonoBehaviour
{
    [SerializeField]
    Button Button;

    [SerializeField]
    Image PortraitImage;

    [SerializeField]
    GameObject Portrait;

    [SerializeField]
    GameObject UnderInvestigation;

    [SerializeField]
    GameObject Unknown;

    [SerializeField]
    Transform Root;

    [Space(20)]
    [SerializeField]
    TextMeshProUGUI NameText;

    [Space(20)]
    [SerializeField]
    GameObject SendToCourtButton;
    [SerializeField]
    GameObject InterrogateButton;
    [SerializeField]
    GameObject TortureButton;

    ListItemWithContextMenu contextMenu;

    [NonSerialized]
    GangMember member;

    private void Awake()
    {
        // Initialize uses contextMenu, so it must not run before Awake has fetched this sibling
        // component.
        contextMenu = GetComponent<ListItemWithContextMenu>();
    }

    public void Initialize(GangMember member)
    {
        this.member = member;

        Button.interactable = member.IsInteractive;

        contextMenu.IgnoreClick = !member.IsInteractive;

        InterrogateButton.SetActive(member.CanBeInterrogated);
        SendToCourtButton.SetActive(member.CanBeSentToCourt);

        // The court button stays visible but is disabled while the member's higher member already
        // has an investigation added. With no higher member, the button is enabled.
        SendToCourtButton.GetComponent<Button>().interactable = (member.HigherMember == null || !member.HigherMember.InvestigationAdded);

        TortureButton.SetActive(member.CanBeTortured && GameManager.State.Gangs.TortureUnlocked);

        NameText.gameObject.SetActive(member.IsArrested);
        Portrait.SetActive(member.IsArrested);
        if (member.IsArrested)
        {
            NameText.text = member.Name;
            PortraitImage.sprite = member.Portrait;
        }

        // A member counts as known once they can be investigated, are under investigation, or have
        // an investigation queued. An arrested member shows the portrait instead of either
        // placeholder.
        bool knownMember = member.CanBeInvestigated || member.IsUnderInvestigation || member.InvestigationAdded;

        Unknown.SetActive(!knownMember && !member.IsArrested);
        UnderInvestigation.SetActive(knownMember && !member.IsArrested);
    }

    public void Disable()
    {
        Button.interactable = false;
    }

    public Transform GetRoot()
    {
        return Root;
    }

    public void Interrogate()
    {
        BaseWindowSingleton<GangScreen>.Instance.InterrogateMember(member);
    }

    public void Investigate()
    {
        if (GameManager.ShowingTutorial) return;
        // The coroutine runs on this frame's MonoBehaviour, so it stops if this frame's GameObject
        // is deactivated before the coroutine finishes.
        StartCoroutine(BaseWindowSingleton<GangScreen>.Instance.ShowInvestigationDispatchWindow(member));
    }

    public void SendToCourt()
    {
        if (GameManager.ShowingTutorial) return;

        BaseWindowSingleton<GangScreen>.Instance.OnMemberSentToCourt(member);
    }

    public void Torture()
    {
        if (GameManager.ShowingTutorial) return;
        BaseWindowSingleton<GangScreen>.Instance.TortureMember(member);
    }
}
