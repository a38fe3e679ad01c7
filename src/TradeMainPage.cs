/*
 * Shows the merchant list and leads to the buy, sell and storage pages. On the first show it fills
 * slots in order with unlocked merchants and hides the unused slots. It then plays an entrance for
 * each merchant not yet introduced, one per second, marks each as introduced and selects the last
 * one. Later shows only fade the page in.
 */
using System.Collections;
using UnityEngine;

public class TradeMainPage : TradeWindowPage {
    [SerializeField]
    private MerchantItem[] Merchants;

    private const float Delay = 0f;

    public IEnumerator Show(bool initial, bool comesFromRight) {
        if (initial) {
            ShowDisabled();
            int numMerchants = 0;
            for (int i = 0; i < GameManager.State.Merchants.Merchants.Count; i++) {
                Merchant merchant = GameManager.State.Merchants.Merchants[i];
                if (merchant.Unlocked) {
                    // There must be at least as many slots as unlocked merchants.
                    MerchantItem merchantItem = Merchants[numMerchants];
                    merchantItem.Initialize(merchant, OnBuy, OnSell);
                    numMerchants++;
                }
            }
            for (int l = numMerchants; l < Merchants.Length; l++) {
                Merchants[l].gameObject.SetActive(value: false);
            }
            MerchantItem latestUnlockMerchant = null;
            yield return new WaitForSeconds(0.5f);
            for (int k = 0; k < numMerchants; k++) {
                if (!Merchants[k].Merchant.Introduced) {
                    latestUnlockMerchant = Merchants[k];
                    Merchants[k].Enter();
                    Merchants[k].Merchant.Introduced = true;
                    yield return new WaitForSeconds(1f);
                }
            }
            if (latestUnlockMerchant != null) {
                latestUnlockMerchant.Select();
            }
            ShowImmediately();
        } else {
            gameObject.SetActive(value: true);
            StartCoroutine(FadeIn(comesFromRight));
        }
    }

    private void OnSell(Merchant merchant) {
        // Fading out and opening the next page both go through CoroutineScheduler with zero delay
        // instead of running inline. Selling fades out to the left and buying to the right.
        CoroutineScheduler.Invoke(delegate {
            StartCoroutine(FadeOut(goesToRight: false));
        }, 0f);
        CoroutineScheduler.Invoke(delegate {
            Window.ShowSell(merchant);
        }, 0f);
    }

    private void OnBuy(Merchant merchant) {
        CoroutineScheduler.Invoke(delegate {
            StartCoroutine(FadeOut(goesToRight: true));
        }, 0f);
        CoroutineScheduler.Invoke(delegate {
            Window.ShowBuy(merchant);
        }, 0f);
    }

    public void OnStorage() {
        StartCoroutine(FadeOut(goesToRight: true));
        Window.ShowStorage();
    }
}
