/*
 * Drives one game tile. UpdateWithGameData copies lock state, game type and level number from
 * GameData, names and rescales the object, picks the banner sprite, and fetches a crown image only
 * when the decoration URL changes. Label and alpha changes are deferred through mustUpdateUI and
 * applied in the next Update. The crown download goes through Connection: on success the texture
 * is set, and on failure crownTextureUrl is cleared so that a later update retries.
 */
using UnityEngine;

public class GameElement : MonoBehaviour
{
    public int gameTypeID = -1;
    private bool isLocked = true;

    public UILabel levelTextLabel;
    public UILabel levelNumberLabel;
    public UILabel lockedTextLabel;
    public UISprite lockSprite;
    public UISprite gameBannerSprite;

    public UITexture crownTexture;
    public string crownTextureUrl;

    private int levelNumber;
    private bool mustUpdateUI;

    // Use this for initialization
    void Start () 
    {
        UpdateUI();
    }
    
    // Update is called once per frame
    void Update () 
    {
        if(mustUpdateUI)
        {
            UpdateUI();
        }
    }

    public void UpdateWithGameData(GameData g)
    {
        // -1 means not yet bound; binding to a different type only logs an error and then
        // overwrites.
        if(gameTypeID != -1 && gameTypeID != g.gameTypeID)
        {
            Debug.LogError("updating with a different gameTypeID");
        }
    
        isLocked = g.isLocked;
        gameTypeID = g.gameTypeID;
        levelNumber = g.levelNumber;

        // Zero padding keeps names sortable by order, e.g. order 7 gives "007 - GameElement"; the
        // banner follows the same pattern, e.g. type 12 gives "012-GameBanner".
        gameObject.transform.name = g.order.ToString("000") + " - GameElement";

        gameBannerSprite.spriteName = gameTypeID.ToString("000") + "-GameBanner";
        
        gameObject.transform.localScale = Vector3.one;


        if(g.decorationURL != null)
        {
            // Only fetches when the URL differs from the one last requested, so repeated updates
            // with the same URL don't download again.
            if(crownTextureUrl != g.decorationURL)
            {
                GetCrownImage(g.decorationURL);
            }
        }
        else
        {
            crownTexture.mainTexture = null;
            crownTextureUrl = null;
        }


        mustUpdateUI = true;
    }

    void UpdateUI()
    {
        // Locked tiles hide the level labels and crown, show the lock text and sprite, and dim the
        // banner to 0.2 alpha.
        levelTextLabel.alpha = isLocked? 0 : 1;
        levelNumberLabel.alpha = isLocked? 0 : 1;
        crownTexture.alpha = isLocked? 0 : 1;
        lockedTextLabel.alpha = isLocked? 1 : 0;
        lockSprite.alpha = isLocked? 1 : 0;
        gameBannerSprite.alpha = isLocked? 0.2f : 1f;

        levelNumberLabel.text = levelNumber.ToString();

        mustUpdateUI = false;
    }

    #region crownImage

    public void GetCrownImage(string decorationURL)
    {
        // Backslashes are stripped for the request, but crownTextureUrl keeps the raw URL, so the
        // comparison in UpdateWithGameData uses the unstripped value.
        IZSingleton<Connection>.Instance.GetImageFromUrl(
            decorationURL.Replace("\\", System.String.Empty), 
            GetCrownImageSuccess, 
            GetCrownImageFailure);


        // Set as soon as the request starts, so another update with the same URL while the
        // download is pending doesn't start a second one.
        crownTextureUrl = decorationURL;
    }

    void GetCrownImageSuccess(WWW www)
    {
        Texture2D tempAvatar = www.texture;            
        // A null texture keeps the previous image and leaves crownTextureUrl set, so the same URL
        // is not retried.
        if(tempAvatar == null)
        {
            Debug.LogError("User avatar link is broken" + www.url);
            return;
        }

        crownTexture.mainTexture = tempAvatar;        
    }
    
    void GetCrownImageFailure(WWW www, int parsedError)
    {
        Debug.LogError("GetCrownImageFailure: " + www.error + " Parsed: " + parsedError);
        // Clearing the URL lets the next UpdateWithGameData with the same URL try again.
        crownTextureUrl = null;
    }

    #endregion
}
