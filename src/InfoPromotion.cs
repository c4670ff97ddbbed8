/*
 * Describes one informational promotion read from JSON and starts loading its image as soon as it
 * is constructed. The constructor copies the texts, end date, milliseconds to the end and order,
 * then calls GetPromotionImg, which asks the Connection singleton for the image. On success the
 * texture is stored and shown on promotionImageObjectReference if that UITexture is already set; a
 * reference linked later must be given the texture by its caller. Failures are only logged.
 */
using System;
using UnityEngine;

[Serializable]
public class InfoPromotion {
	public string buttonText; 
	public string actionText;
	public string endDateString; 
	public long msToEndDate;
	public string imageURL;
	public Texture2D promotionImageTexture;
	public int order;
    public UITexture promotionImageObjectReference;
	
	public InfoPromotion(JSONObject jsonObj) {
        buttonText = jsonObj["ButtonText"].str;
        actionText = jsonObj["ActionText"].str;
        endDateString = jsonObj["EndDate"].str;
        msToEndDate = (long)jsonObj["MSToEndTime"].n;
        imageURL =  jsonObj["ImageURL"].str;
        order = (int)jsonObj["Order"].n;
		GetPromotionImg(imageURL);
    }

    public void GetPromotionImg(string url)
    {
        if (url != null)
        {
            // Backslashes are stripped before the request, so an escaped \/ in the URL becomes /.
            IZSingleton<Connection>.Instance.GetImageFromUrl(url.Replace("\\" , string.Empty),
                          GetPromotionImgSuccess,
                          GetPromotionImgFailure);
        }
    }

    void GetPromotionImgSuccess(WWW www)
    {
        promotionImageTexture = www.texture;

        if (imageURL == null)
        {
        	Debug.LogError("Promotion link is empty" + www.url);
        }
        else
        {
            Debug.Log("Get promotion image success!");
            if(promotionImageObjectReference != null){
                promotionImageObjectReference.mainTexture = promotionImageTexture;
            }
        }
    }

    //Failure callback for GetPromotionImg.
    void GetPromotionImgFailure(WWW www, int parsedError)
    {
    	Debug.LogError("Promotion image error:" + www.error);
    }

	public override string ToString() {
		return "[InfoPromotion] buttonText[" + buttonText + "] endDateString[" + endDateString + "]";
	}
}
