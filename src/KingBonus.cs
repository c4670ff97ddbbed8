/*
 * Reads a symbol range from FromSymbols and ToSymbols, both through Utilities.SafeIntExtraction
 * with 0 as its last argument, and builds one BonusValue per Values entry in list order.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Collections.Generic;

public class KingBonus {
    public int fromSymbol;
    public int toSymbol;

    public List<BonusValue> values;

    public KingBonus(JSONObject kingBonusData) {
        fromSymbol = Utilities.SafeIntExtraction(kingBonusData, "FromSymbols", 0);
        toSymbol = Utilities.SafeIntExtraction(kingBonusData, "ToSymbols", 0);
        
        values = new List<BonusValue>();
        foreach (JSONObject kingBonusInnerData in kingBonusData["Values"].list) {
            values.Add(new BonusValue(kingBonusInnerData));
        }
    }
}
