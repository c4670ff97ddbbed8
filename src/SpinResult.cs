/// <summary>
/// Parses a spin response. InitWithJSONString checks the envelope's Status and Data, logging and
/// leaving isValid false on failure, and otherwise hands Data to InitWithJSONObject. That method
/// reads the user's in-game and app progress, the wallet, the result status and a level-up alert,
/// which is null when absent or JSON null. isValid is set to false at the start of each pass and to
/// true only when InitWithJSONObject reaches its end, so a throw midway leaves it false. Both
/// initializers are virtual, and the parameterless constructor leaves every field unset.
/// </summary>
public class SpinResult
{
	public string type;
	public int resultStatus=-1;
	public string token;
	public Wallet valuableItem;
	public UserInGameProgressData userInGameProgressData;
	public UserAppProgressData userAppProgressData;
	public LevelUpAlert levelUpAlert;
	public bool isValid;

	public SpinResult()
	{}

	public SpinResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}

	public virtual void InitWithJSONString(string jsonString)
	{
		isValid = false;
		JSONObject data = new JSONObject (jsonString, -2, false, false);
		UnityEngine.Debug.Log (data.ToString());
		string error = data ["Error"].str;
		StatusEnum status = (StatusEnum)(int)data ["Status"].n;
		JSONObject myData = data ["Data"];
		if (myData == null || status != StatusEnum.Success) 
		{
			UnityEngine.Debug.LogError (status + " - " + error + "-" + myData);
			return;
		}
		InitWithJSONObject (myData);
	}

	public virtual void InitWithJSONObject(JSONObject data)
	{
		isValid = false;
		JSONObject userAppProgressDataObj = data ["UserAppProgressData"];
		JSONObject userInGameProgressDataJSON = data ["UserInGameProgressData"];
		JSONObject valuableItemJSON = data ["ValuableItem"];
		userInGameProgressData = new UserInGameProgressData (userInGameProgressDataJSON);
		
		type = data ["__type"].str;
		resultStatus = Utilities.SafeIntExtraction (data, "ResultStatus", 9); 
		
		valuableItem = new Wallet (valuableItemJSON);
		userAppProgressData = new UserAppProgressData ();
		userAppProgressData.initWithJSONObject (userAppProgressDataObj);
		
		JSONObject levelUpAlertJSON = data ["LevelUpAlert"];
		if (levelUpAlertJSON!=null && !levelUpAlertJSON.IsNull) {
			this.levelUpAlert = new LevelUpAlert (levelUpAlertJSON);
			UnityEngine.Debug.Log ("Spinresult contains a levelupAlert: " + this.levelUpAlert+levelUpAlert.bonus);
		} else {
			this.levelUpAlert = null;
		}
		isValid = true;		
	}

	public override string ToString(){
		return "[SpinResult] resultStatus:"+resultStatus+"\n{"+valuableItem+"}\n{"+userInGameProgressData+"}\n{"+userAppProgressData+"}\n{"+levelUpAlert+"}";
	}
}
