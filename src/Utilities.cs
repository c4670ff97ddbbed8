/*
 * Shared helpers with no state between calls. They cover compact number formatting with B/M/K
 * suffixes, resetting one group of tweeners, turning JSONObject values and lists into plain values
 * or arrays, and restarting the app by closing popups and reloading a scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Utilities {

    /// <summary>
    /// Picks the largest suffix whose threshold the value reaches and prints at most two decimals,
    /// dropping trailing zeros. So 1234567 gives "1.23M", 2000000 gives "2M" and 150000 gives
    /// "150K". Below minimumValueForK no suffix is used, so 99999 stays "99999" by default.
    /// Rounding can carry: 999999 gives "1000K".
    /// </summary>
    public static string FormatNumberMBK(ulong number, bool shouldAddNewLines = false, int minimumLength = 5, bool isMultiplier = false, ulong minimumValueForK = 100000) {

        string formattedNumber = string.Empty;

        //B
        if (number >= 1000000000) {
            formattedNumber = ((double)number/1000000000.0f).ToString("0.##") + "B";
            }

        //M
        else if (number >= 1000000)
        {
            formattedNumber = ((double)number / 1000000.0f).ToString("0.##") + "M";
        }

        //K
        else if(number >= minimumValueForK)
        {
            formattedNumber = (((double)number) / 1000.0f).ToString("0.##") + "K";
        }

        //number
        else
        {
            formattedNumber = number.ToString();
        }

        if (isMultiplier) {
            formattedNumber = "X" + formattedNumber;
        }

        // Puts each character on its own line, with no newline after the last, then pads with
        // newlines up to minimumLength. With minimumLength 5, "15K" becomes 1, 5, K plus two extra
        // newlines. The X prefix counts toward the length.
        if (shouldAddNewLines) {
            string newLine = string.Empty;
            for (int i = 0; i < formattedNumber.Length; i++) {
                if (i != formattedNumber.Length - 1) {
                    newLine += formattedNumber[i] + System.Environment.NewLine;
                } else {
                    newLine += formattedNumber[i];
                }
            }

            if (formattedNumber.Length < minimumLength) {
                int remaining = minimumLength - formattedNumber.Length;
                for (int i = 0; i < remaining; i++) {
                    newLine += System.Environment.NewLine;
                }
            }

            return newLine;
        }
        return formattedNumber;
    }

    /// <summary>
    /// Only tweeners whose tweenGroup equals targetTweenGroup are reset; other groups keep their
    /// state. With includeChildren, inactive children are searched too.
    /// </summary>
    public static void ResetToBeginningTweeners(UIPlayTween containerPlayTween, int targetTweenGroup = 0) {

        UITweener[] tweeners = containerPlayTween.tweenTarget.GetComponents<UITweener>();

        if (containerPlayTween.includeChildren) {
            List<UITweener> tempList = new List<UITweener>(tweeners);
            tempList.AddRange(containerPlayTween.tweenTarget.GetComponentsInChildren<UITweener>(true));
            tweeners = tempList.ToArray();
        }

        for (int i = 0; i < tweeners.Length; i++) {
            if (tweeners[i].tweenGroup == targetTweenGroup) tweeners[i].ResetToBeginning();
        }
    }

    public static JSONObject GetJsonFromEscapedStringFieldFromJsonAsString(string jsonData, string fieldName) {
        JSONObject data = null;

        // The field holds JSON encoded as a string. It is read as text, its escaped quotes are
        // turned back into plain quotes, and the result is parsed again. A missing field returns
        // null.
        JSONObject rootJson = new JSONObject (jsonData);
        if(rootJson != null && rootJson.HasField(fieldName)) {
            string jsonResult = rootJson[fieldName].str;
            jsonResult = jsonResult.Replace("\\\"", "\"");
            data = new JSONObject(jsonResult);
        }

        return data;
    }

    public static float[] monoDimensionalFloatArrayFromJSONObjectList(List<JSONObject> rootList) {
        float[] unlocks = new float[(int)rootList.Count];

        for (int i=0; i<rootList.Count; i++) {
            unlocks[i] = rootList[i].f;
        }

        return unlocks;
    }

    public static int[] monoDimensionalIntArrayFromJSONObjectList(List<JSONObject> rootList) {
        int[] reels = new int[(int)rootList.Count];
        
        for (int i=0; i<rootList.Count; i++) {
            // The cast truncates toward zero, so 2.7 becomes 2.
            reels[i] = (int)rootList[i].n;
        }
        
        return reels;
    }

    public static int[][] twoDimensionalIntArrayFromJSONObjectList(List<JSONObject> rootList) {
        // Builds a jagged array in which each row keeps its own list's length, so rows may differ
        // in size.
        int[][] reels = new int[(int)rootList.Count][];

        for (int i=0; i<rootList.Count; i++) {
            JSONObject reelsForRow = rootList[i];
            List<JSONObject> reelsForRowList = reelsForRow.list;
            int[] reelsForRowMapped = new int[reelsForRowList.Count];

            for (int j = 0; j < reelsForRowList.Count; j++) {
                reelsForRowMapped[j] = (int)reelsForRowList[j].n;
            }

            reels[i] = reelsForRowMapped;
        }

        return reels;
    }

    public static int SafeIntExtraction(JSONObject obj, string key, int defaultValue = 0) {
        
        // A missing object or key logs a warning and returns defaultValue instead of throwing.
        if (obj != null && obj[key] != null) {
            return (int)obj[key].n;
        }

        Debug.LogWarning("SafeIntExtraction, missing key: " + key + " or obj: " + obj);
        return defaultValue;
    }

    public static string SafeStringExtraction(JSONObject obj, string key, string defaultValue = null) {
        
        if (obj != null && obj[key] != null) {
            return obj[key].str;
        }
        
        Debug.LogWarning("SafeStringExtraction, missing key: " + key + " or obj: " + obj);
        return defaultValue;
    }

    public static void PrintQualitySettings() {

        string[] names = QualitySettings.names;

        for (int i = 0; i < names.Length; i++) {
            Debug.Log("Quality: " + names[i] + " with index: " + i);
        }
    }

    public static void RestartApplication() {

        IZSingleton<PaywallManager>.Instance.HidePaywallPopup();
        IZSingleton<ProfileSettingsManager>.Instance.HideSettingsPopup();
        IZSingleton<PopupManager>.Instance.CloseAllAndCleanQueue();        

        // Open popups and the popup queue are cleared first, then the scene at build index 1 is
        // loaded.
        Application.LoadLevel(1);
    }

}
