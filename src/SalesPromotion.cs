/*
 * Builds one sales promotion from a JSON object, reading its button text, end time, sub type,
 * order and packages, and starts a download of its image. The download callback stores the texture
 * and shows it at once if a UI texture has already been attached.
 */
using UnityEngine;
using System.Collections.Generic;

public class SalesPromotion
{
	string endDateString;
	public long msToEndDate;
	public string buttonText;
	public int subTypeID;
	public Texture2D promotionImageTexture;
	public UITexture promotionImageObjectReference;
	string imageURL;
	public int order;

	public List<Package> packages;

	public SalesPromotion (JSONObject jsonObj) 
	{
		// With a null object, every field keeps its default, packages included.
		if (jsonObj == null){
			Debug.LogError("SalesPromotion init with null jsonObj");
			return;
		}
		buttonText = jsonObj["ButtonText"].str;
		endDateString = jsonObj["EndDate"].str;
		msToEndDate = (long) jsonObj["MSToEndTime"].n;
		imageURL = jsonObj["ImageURL"].str;
		subTypeID = (int) jsonObj["SubTypeID"].n;
		order = (int) jsonObj["Order"].n;

		GetPromotionImg(imageURL);

		packages = new List<Package>();
		List<JSONObject> list = jsonObj["Packages"].list;
		// A missing or empty Packages list leaves packages empty, not null.
		if (list != null && list.Count > 0){
			foreach (JSONObject pkg in list) {
				Package thisPackage = new Package(pkg);
				packages.Add(thisPackage);
			}
		}
		else 
			Debug.LogWarning("no Packages");
	}

	public void GetPromotionImg(string url)
	{
		// Backslashes are removed from the URL before the request, and a null URL starts no
		// download.
		if (url!=null)
			IZSingleton<Connection>.Instance.GetImageFromUrl(url.Replace("\\",string.Empty), GetPromotionImgSuccess, GetPromotionImgFailure);
	}

	void GetPromotionImgSuccess (WWW www)
	{
		promotionImageTexture = www.texture;
		if (imageURL==null)
		{
			Debug.LogError("Promotion link is empty"+www.url);
		} else {
			Debug.Log("Get promotion image success!");
			// A UI texture attached after the download has finished is not updated here, so the
			// caller must assign promotionImageTexture to it.
			if (promotionImageObjectReference != null)
			{
				promotionImageObjectReference.mainTexture = promotionImageTexture;
			}
		}
	}

	void GetPromotionImgFailure (WWW www ,int parsedError)
	{
		Debug.LogError("Promotion image error:"+www.error);
	}

	public override string ToString ()
	{
		return "[SalesPromotion] buttonText["+buttonText+"] endDateString["+endDateString+"] imageURL["+imageURL+"] subTypeID["+subTypeID+"] packages["+packages.Count+"]: "+packages;
	}
}
