/*
 * Holds one bonus entry read from JSON: its probability, a big-win flag and an integer array of
 * multipliers taken from the Multipliers list.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

public class BonusValue {
    public bool isBigWin;
    public int probability;
    public int[] multipliers;


    public BonusValue(JSONObject bonusValuesData) {
        probability = Utilities.SafeIntExtraction(bonusValuesData, "Probability", 0);
        isBigWin = bonusValuesData["IsBigWin"].b;
        multipliers = Utilities.monoDimensionalIntArrayFromJSONObjectList(bonusValuesData["Multipliers"].list);
    }
}
