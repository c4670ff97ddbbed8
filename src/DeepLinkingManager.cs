/*
 * Routes a deep-link action string to a lobby feature: a paywall tab, the bonus wheel, tournaments
 * or a direct purchase. Each action needs a LobbySceneController object in the scene. If none is
 * present, it logs a warning and does nothing. Unmatched actions are ignored.
 */
using UnityEngine;
using System;

public class DeepLinkingManager : IZSingleton<DeepLinkingManager>
{
    #region Lifecycle

    public override void Init()
    {
        base.IsPersistent = true;
    }

    #endregion

    public void ProcessRequest(string action){

        Debug.Log("processing deep linking action: " + action);

        // The lookup is by object name, so renaming the lobby object makes every action stop at
        // the warning.
        GameObject lobbyObject = GameObject.Find("LobbySceneController");
        LobbySceneController lobby = lobbyObject != null ? lobbyObject.GetComponent<LobbySceneController>() : null;

        if (lobby == null) {
            Debug.LogWarning("DeepLinking triggered when LobbySceneController isn't around");
            return;
        }

        if (action.Equals(DeepLinking.PAYWALL_CHIPS)){
            PaywallManager.Instance.paywallStatusPreselected = PaywallTab.Coins;
            PaywallManager.Instance.ShowPaywallPopup();

        } else if (action.Equals(DeepLinking.PAYWALL_SPINS)){
            PaywallManager.Instance.paywallStatusPreselected = PaywallTab.Spins;
            PaywallManager.Instance.ShowPaywallPopup();


        } else if (action.Equals(DeepLinking.PAYWALL_BUNDLES)){
            PaywallManager.Instance.paywallStatusPreselected = PaywallTab.Bundles;
            PaywallManager.Instance.ShowPaywallPopup();


        } else if (action.Equals(DeepLinking.BONUSWHEEL)){
            lobby.ToggleWheelContainer();

        } else if (action.Equals(DeepLinking.TOURNAMENTS_ALL)){
            lobby.TournamentButtonPressed();


        } else if (action.Contains(DeepLinking.DIRECT_IAP)){      
            int startIndex = action.IndexOf(DeepLinking.DIRECT_IAP);
            // The package id is everything after the first marker occurrence; with a marker
            // "iap/", "x/iap/pack1" gives "pack1".
            string packageId = action.Substring(startIndex + DeepLinking.DIRECT_IAP.Length);

            Package searchedPackage = IAPManager.Instance.GetPackageByID(packageId);
            lobby.BuyIAPByPackage(searchedPackage);
        }
    }
}
