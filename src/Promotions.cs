/*
 * Collects info and sales promotions from a JSON object, which may also be given as a string.
 * InitWithJSONObject makes two fresh lists and fills each from its own array, logging a warning
 * when that array's list is null or empty. Each InfoPromotion starts its own image download while
 * it is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class Promotions {
    public List<InfoPromotion> infoPromotions;
    public List<SalesPromotion> salesPromotions;

		public Promotions(JSONObject jsonObj) {
			InitWithJSONObject(jsonObj);
		}

        public Promotions(string jsonString) {
			JSONObject jsonObj = new JSONObject(jsonString);
			InitWithJSONObject(jsonObj);
		}

    public void InitWithJSONObject(JSONObject jsonObj) {
		if (jsonObj == null) {
			Debug.LogError("Promotions init: jsonObj null");
			return;
		}

		// Both lists are recreated on every call, so a second call discards earlier promotions; a
		// null object returns first and keeps them.
		infoPromotions = new List<InfoPromotion>();
		salesPromotions = new List<SalesPromotion>();

        List<JSONObject> infoPromotionsObjs = jsonObj["InfoPromotions"].list;
        if((infoPromotionsObjs !=null) && (infoPromotionsObjs.Count > 0)) {
				foreach(JSONObject infoPromotionObj in infoPromotionsObjs) {
					InfoPromotion info = new InfoPromotion(infoPromotionObj);
			  		infoPromotions.Add(info);
				}
			}else { Debug.LogWarning("no Infopromotions");}

        List<JSONObject> salesPromotionObjs = jsonObj["SalesPromotions"].list;
		if((salesPromotionObjs != null) && (salesPromotionObjs.Count > 0)) {
				foreach (JSONObject salesPromotionObj in salesPromotionObjs) {
						SalesPromotion sales = new SalesPromotion(salesPromotionObj);
						salesPromotions.Add(sales);
				}
			}else { Debug.LogWarning("no SalesPromotions");}
		}

    public override string ToString() {
			return "[Promotions] info["+ infoPromotions.Count +"] sales["+ salesPromotions.Count +"] \n" + infoPromotions + salesPromotions;
		}
}
