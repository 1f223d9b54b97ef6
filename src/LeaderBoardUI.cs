/*
 * Shows the signed-in user's profile photo and overall rank on the leaderboard screen, and passes
 * board requests on to BoardManager. Start fills in the profile only when CoreUser already has a
 * user, and fills in the rank only once friends are loaded. Both SetProfilePhoto and
 * FriendLoadedTrigger are public and reachable through the static instance, so they can be called
 * again later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardUI : MonoBehaviour
{

    /// <summary>
    /// Awake sets this with no duplicate check, so it points at the most recently awakened board.
    /// </summary>
    public static LeaderBoardUI instance;
    public Image profileImage;
    public Text profileText;

    public GameObject loginText, shareText;
    public BoardManager boardManager;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {        
        UserEntry user = CoreUser.instance.user;
        if (user != null)
        {
            SetProfilePhoto(user.photoUrl);
            if (CoreUser.instance.loadedFriend)
            {
                FriendLoadedTrigger();
            }
        }
    }

    public void FacebookLogin_Click()
    {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }

    public void SetProfilePhoto(string url)
    {
        // A null url keeps whatever sprite the image already has and only makes it visible.
        if (url == null)
        {
            profileImage.transform.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(UpdateProfilePhoto(url));
        }

        if (loginText != null)
        {
            loginText.SetActive(false);
            shareText.SetActive(true);
        }
        
    }

    public void FriendLoadedTrigger()
    {        
        profileText.text = CoreUser.instance.user.GetMyRank("Total").ToString();
    }


    IEnumerator UpdateProfilePhoto(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (www.error == null)
            {
                profileImage.transform.gameObject.SetActive(true);
                Debug.Log("Set texture");
                Texture2D texture = Util.RoundTexture(www.texture);
                // The downloaded picture is masked to a circle, and the sprite's pivot sits at its
                // bottom-left corner.
                profileImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                www.Dispose();
            }
            else
            {
                Debug.Log("Load image failed");
            }

        }
    }

    public void ShowBoard(string boardID,int yourScore)
    {
        boardManager.SetupBoard(boardID,yourScore);
    }    
}
