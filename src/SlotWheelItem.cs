/// <summary>
/// Reads one wheel item from a JSON object: amount, ID text, the big-win and display flags, and the
/// order and wheel type. Order and wheel type are cast to int from the float value, so 2.9 becomes
/// 2. SlotMachine sorts lists of these items by order.
/// </summary>
public class SlotWheelItem
{
	public float multipliedAmount;
	public float amount;
	public string itemID;
	public int order;
	public bool isBigWin;
	public WheelSubType wheelType;
	public bool shouldDisplayNumber;

	public SlotWheelItem(JSONObject jsonObj)
	{
		if(jsonObj==null)
		{
			UnityEngine.Debug.LogError("SlotWheelItem: jsonObj null");
		}
		amount = jsonObj["Amount"].f;
		itemID = jsonObj["ID"].originalNumber;
		order = (int)jsonObj["Order"].f;
		isBigWin = jsonObj["IsBigWin"].b;
		shouldDisplayNumber = jsonObj["ShouldDisplayNumber"].b;
		wheelType = (WheelSubType)(int)jsonObj["WheelType"].f;
	}

	public override string ToString()
	{
		return "itemID: "+itemID+" order: "+order+" amount: "+amount+" isBigWin: "+isBigWin+" shouldDisplayNumber: "+shouldDisplayNumber+" wheelType: "+wheelType;
	}
}
