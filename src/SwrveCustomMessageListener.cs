/*
 * Forwards Swrve in-app message show, showing and dismiss callbacks to a LobbySceneController
 * found by object name in the scene. Each callback looks the controller up again, ignores the
 * message format, and does nothing beyond a warning when the object or component is absent.
 */
using Swrve.Messaging;
using UnityEngine;

public class SwrveCustomMessageListener : ISwrveMessageListener
{
    public LobbySceneController GetLobbySceneController()
    {
        // GameObject.Find returns only active objects, so an inactive controller counts as missing
        // and the callback is skipped.
        GameObject lobbySceneObject = GameObject.Find("LobbySceneController");
        LobbySceneController lobbySceneController = lobbySceneObject != null ? lobbySceneObject.GetComponent<LobbySceneController>() : null;
        if (lobbySceneController == null)
        {
            Debug.LogWarning("SwrveCustomMessageListener: missing LobbySceneController");
            return null;
        }
        return lobbySceneController;

    }

    public void OnShow(SwrveMessageFormat format)
    {
        LobbySceneController lobbySceneController = GetLobbySceneController();
        if (lobbySceneController != null)
        {
            lobbySceneController.OnSwrveMessageShow();
        }
    }

    public void OnShowing(SwrveMessageFormat format)
    {
        LobbySceneController lobbySceneController = GetLobbySceneController();
        if (lobbySceneController != null)
        {
            lobbySceneController.OnSwrveMessageShowing();
        }
    }

    public void OnDismiss(SwrveMessageFormat format)
    {
        LobbySceneController lobbySceneController = GetLobbySceneController();
        if (lobbySceneController != null)
        {
            lobbySceneController.OnSwrveMessageDismiss();
        }
    }
}
