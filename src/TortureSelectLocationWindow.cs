using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TortureSelectLocationWindow : BaseWindowSingleton<TortureSelectLocationWindow> {
    [SerializeField] private Button DossierButton;
    [SerializeField] private GameObject DossierUnavailableMessage;
    [SerializeField] private GameObject DossierBoughtMessage;
    [SerializeField] private GameObject DossierPrice;
    [SerializeField] private TMPro.TextMeshProUGUI DossierPriceText;
    [SerializeField] private TradeControl DossierControls;
    [SerializeField] private Animator DossierAnimator;
    [SerializeField] private List<TortureLocationItem> TortureLocations;
    [SerializeField] private UIGroupNavigation Navigation;
    [SerializeField] [Space(20)] private VerticalLayoutGroup Layout;
    [SerializeField] private RectTransform SizeHandler;
    [SerializeField] private CanvasGroup SizeHandlerCanvasGroup;
    [SerializeField] private float MinHeight = 241.5f;
    [SerializeField] private float MaxHeight = 748f;

    private Action<GangTortureLocations> changeLocationCallback;
    private Action buyDossierCallback;
    private GangMember gangMember;
    private GangTortureLocations selectedLocation;


    public void Show(GangMember gangMember, GangTortureLocations currentLocation, Action<GangTortureLocations> changeLocationCallback, Action buyDossierCallback) {
        Open();
        this.changeLocationCallback = changeLocationCallback;
        this.buyDossierCallback = buyDossierCallback;
        this.gangMember = gangMember;
        this.selectedLocation = GangTortureLocations.None;

        int money = GameManager.State.Jack.Money;

        DossierUnavailableMessage.SetActive(!GameManager.State.Gangs.DoctorIsUnlocked);
        DossierPrice.SetActive(GameManager.State.Gangs.DoctorIsUnlocked && !gangMember.DossierBought);
        DossierBoughtMessage.SetActive(GameManager.State.Gangs.DoctorIsUnlocked && gangMember.DossierBought);
        DossierButton.interactable = GameManager.State.Gangs.DoctorIsUnlocked && (gangMember.DossierBought || money >= GameParametersDatabase.Instance.TortureMedicalDossierPrice);
        this.DossierPriceText.text = GameUtilities.FormatMoney(GameParametersDatabase.Instance.TortureMedicalDossierPrice);

        if (GameManager.State.Gangs.DoctorIsUnlocked && !gangMember.DossierBought && money < GameParametersDatabase.Instance.TortureMedicalDossierPrice) {
            DossierAnimator.SetTrigger("NotEnoughMoney");
        }

        StartCoroutine(ShowLocations(currentLocation));
    }

    private IEnumerator ShowLocations(GangTortureLocations currentLocation) {
        SizeHandlerCanvasGroup.blocksRaycasts = false;

        List<TortureLocationItem> availableLocations = new List<TortureLocationItem>();

        for (int i = 0; i < TortureLocations.Count; i++) {
            TortureLocationItem item = TortureLocations[i];
            item.Initialize((GangTortureLocations)(i+1));

            if (!item.Unlocked || item.Location == currentLocation) {
                item.gameObject.SetActive(false);
            } else {
                availableLocations.Add(item);
            }
        }

        yield return new WaitForSeconds(0.5f);

        foreach (var item in availableLocations) {
            if (!item.Introduced) {
                item.Introduce();
                yield return new WaitForSeconds(1f);
            }
        }

        DossierControls.BlendSize = Mathf.InverseLerp(3, 1, availableLocations.Count);
        SizeHandlerCanvasGroup.blocksRaycasts = true;
        Navigation.SetDirty(1);
    }

    protected override void Update() {
        base.Update();

        float newSize = Layout.preferredHeight;
        SizeHandler.sizeDelta = new Vector2(1170, Mathf.Min(Mathf.Max(newSize, MinHeight), MaxHeight));
    }

    public void SelectChurch() {
        selectedLocation = GangTortureLocations.Church;
        GameManager.State.Jack.SpendMoney(GameParametersDatabase.Instance.TortureChurchLocationPrice);
        Close();
    }

    public void SelectBarn() {
        selectedLocation = GangTortureLocations.Barn;
        GameManager.State.Jack.SpendMoney(GameParametersDatabase.Instance.TortureBarnLocationPrice);
        Close();
    }

    public void SelectMorgue() {
        selectedLocation = GangTortureLocations.Morgue;
        GameManager.State.Jack.SpendMoney(GameParametersDatabase.Instance.TortureMorgueLocationPrice);
        Close();
    }

    public void OnDossierClicked() {
        if (gangMember.DossierBought) {
            BaseWindowSingleton<GangInterrogationDossier>.Instance.Show(gangMember);
        } else {
            DossierControls.ShowControls();
        }
    }

    public void BuyDossier() {
        DossierPrice.SetActive(false);
        DossierBoughtMessage.SetActive(true);
        gangMember.DossierBought = true;
        int money = GameParametersDatabase.Instance.TortureMedicalDossierPrice;
        GameManager.State.Jack.SpendMoney(money);

        UpdateButtons();

        if (buyDossierCallback != null) {
            buyDossierCallback();
        }

        buyDossierCallback = null;
    }

    private void UpdateButtons() {
        foreach (var item in TortureLocations) {
            item.OnMoneySpend();
        }

        if (GameManager.State.Gangs.DoctorIsUnlocked && !gangMember.DossierBought && GameManager.State.Jack.Money < GameParametersDatabase.Instance.TortureMedicalDossierPrice) {
            DossierAnimator.SetTrigger("NotEnoughMoney");
        }
    }

    protected override void OnClose() {
        base.OnClose();

        if (selectedLocation != GangTortureLocations.None) {
            changeLocationCallback(selectedLocation);
        }

        this.changeLocationCallback = null;
    }
    
#if !M2_BUILD

    [ContextMenu("Test Window")]
    private void TestWindow() {
        Gang gang = new Gang();
        gang.Initialize("WOODSMEN");
        
        Show(gang.Members[0], GangTortureLocations.None, (GangTortureLocations location) => {
            BaseWindowSingleton<GangTortureScreen>.Instance.Show(gang.Members[0], location, false, null);
        }, null);
    }
#endif
}
