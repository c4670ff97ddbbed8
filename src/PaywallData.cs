/*
 * Holds the paywall configuration: a type number, a promotion image URL with its downloaded
 * texture, and the packages on offer. The JSON constructor starts the image request through the
 * Connection singleton before parsing PackagesList. promotionImageTexture stays null until
 * GetPromotionImgSuccess is called. An empty package list is logged but still yields an empty
 * packagesList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaywallData {
    public int paywallType;
    public string promotionImage;
    public Texture2D promotionImageTexture;
    public List<Package> packagesList;

    public PaywallData(JSONObject data) {
        paywallType = (int)data["PaywallType"].n;
        promotionImage = data["PromotionImage"].str;
        GetPromotionImg(promotionImage);

        List<JSONObject> rawPackagesList = data["PackagesList"].list;
        if (rawPackagesList.Count == 0)
            Debug.LogError("no Packages were returned from the server");
        packagesList = new List<Package>();

        foreach (JSONObject packageObj in rawPackagesList) {
            Package package = new Package(packageObj);
            packagesList.Add(package);
        }
    }

    /// <summary>
    /// Leaves every field at its default, including a null packagesList and a type of 0.
    /// </summary>
    public PaywallData() {
    }

    public override string ToString() {
        return "paywallType: " + paywallType + " promotionImage: " + promotionImage + " packagesList: " + packagesList + Environment.NewLine;
    }

    public void GetPromotionImg(string url)
    {
        // A null or empty URL starts no request.
        if (!string.IsNullOrEmpty(url))
        {
            IZSingleton<Connection>.Instance.GetImageFromUrl(url.Replace("\\" , string.Empty),
                          GetPromotionImgSuccess,
                          GetPromotionImgFailure);
        }
    }

    void GetPromotionImgSuccess(WWW www)
    {
        promotionImageTexture = www.texture;

        if (promotionImage == null)
        {
            Debug.LogError("Promotion link is empty" + www.url);
        }
        else
        {
            Debug.Log("Get promotion image success!");
        }
    }

    void GetPromotionImgFailure(WWW www, int parsedError)
    {
        Debug.LogError("Promotion image error:" + www.error);
    }
}
