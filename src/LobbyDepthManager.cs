/*
 * Keeps lobby elements layered by horizontal position. Once ActivateDepthManagement hooks the wrap
 * content's item-initialization event, each reposition re-sorts the elements and gives each one a
 * depth range; PerformOneTimeUpdateDepth does the same on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LobbyDepthManager : MonoBehaviour {

    public List<LobbyElement> lobbyElements;

    public UIWrapContent lobbyWrapper;

    public int levelsPerElement = 3;

    private float cameraDistantOffset = 11.9f;
    private float cameraCloseOffsetMax = 9.5f;
    private float cameraCloseOffsetMin = 9.2f;


    public void ActivateDepthManagement() {

        // Calling this again adds a second subscription, so each event would sort twice.
        lobbyWrapper.onInitializeItem += UpdateDepth;

        for(int i = 0; i < lobbyElements.Count; i++) {
            lobbyElements[i].cameraDistantOffset = cameraDistantOffset;
            lobbyElements[i].cameraCloseOffsetMax = cameraCloseOffsetMax;
            lobbyElements[i].cameraCloseOffsetMin = cameraCloseOffsetMin;
        }

    }

    public void PerformOneTimeUpdateDepth() {
        SortDepth();
    }

    private void UpdateDepth(GameObject go, int wrapIndex, int realIndex) {
        SortDepth();
    }

    /// <summary>
    /// Order lobbyElements in descending order (by x position) and assign
    /// depth values to each element.
    /// </summary>
    private void SortDepth() {

        // Replaces the list with a new sorted copy. With levelsPerElement 3, the rightmost element
        // gets depth base 0, the next 3, then 6, so the ranges don't overlap.
        lobbyElements = lobbyElements.OrderByDescending(o => o.transform.position.x).ToArray().ToList();
        for(int i = 0; i < lobbyElements.Count; i++) {
            lobbyElements[i].SetLevelsDepth(i * levelsPerElement);
        }

    }

    /// <summary>
    /// Finds the lobby element for the given machine type.
    /// </summary>
    public LobbyElement LobbyElementForMachineType(MachineType type) {

        // Returns the first match in the current sorted order, or null when none matches.
        LobbyElement temp = null;

        foreach(LobbyElement lobbyElement in lobbyElements) {
            if (lobbyElement.machineType == type) {
                temp = lobbyElement;
                break;
            }
        }

        return temp;
    }

}
