/*
 * Drives the remove-ads popup: its button starts the purchase, and CompletedPurchase grants
 * no-ads, confirms in the player's language and closes.
 */
using UnityEngine;

public class AdsPurchase : PopupUI
{
    public void PurchaseButton()
    {
        SoundManager.instance.PlayGameButton();
        InAppPurchaser.instance.BuyRemoveAds();
    }

    public void CompletedPurchase()
    {
        Configuration.instance.AddNoAds();
        Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("PURCHASE_SUCCESS"));
        Close();
    }

}
