/*
 * Runs the ball picker. Awake collects the container's children as the ball list, and each time
 * the panel is shown OnEnable hides the lock on every ball CoreData reports as open and highlights
 * the saved choice. Click moves the highlight, then does one of three things: for a locked ball it
 * offers a video or a diamond unlock; for an owned ball it saves it as the selection; for the
 * already selected owned ball it closes the panel. UnlockBall, PayDiamonds and PlayVideo all act
 * on selectedid, the ball most recently clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallList : MonoBehaviour {
    public Sprite selected;
    public Sprite normal;
    /// <summary>
    /// Replaced in Awake by the container's children in order, so a ball's index is its child
    /// position, and that index is the id used by Click and CoreData.
    /// </summary>
    public GameObject[] balls;
    public static BallList instance;
    /// <summary>
    /// Index of the highlighted ball. After Click it is the clicked ball even when locked, which is
    /// the ball UnlockBall then opens.
    /// </summary>
    int selectedid;
    public GameObject ballContainer;
    public GameObject videoBtn;
    public GameObject purchaseBtn;
    public GameObject selectedBtn;
    public Text priceText;

    void Awake()
    {
        instance = this;
        balls = new GameObject[ballContainer.transform.childCount];
        for (int i = 0; i < ballContainer.transform.childCount; i++)
        {
            balls[i] = ballContainer.transform.GetChild(i).gameObject;
        }
    }

    void Start()
    {
        priceText.text = RemoteVariables.BallPrice.ToString();
    }
    void OnEnable()
    {
        // Clears the previous highlight before the saved choice is loaded. On the first showing
        // selectedid is still 0.
        balls[selectedid].GetComponent<Image>().sprite = normal;
        selectedid = CoreData.GetSelectedBall();
        for (int i = 0; i < balls.Length; i++)
        {
            // Locks are only hidden here, never shown again. The saved ball is highlighted only if
            // it is open.
            if (CoreData.IsOpenBall(i))
            {
                balls[i].transform.Find("Lock").gameObject.SetActive(false);
                if (selectedid == i)
                {
                    balls[i].GetComponent<Image>().sprite = selected;
                }
            }
        }
    }

    public void Close()
    {
        SoundManager.instance.PlayGameButton();
        gameObject.SetActive(false);
        HomeManager.instance.ShowHome();
    }
    public void Click(int id)
    {
        SoundManager.instance.PlaySelect();
        balls[selectedid].GetComponent<Image>().sprite = normal;
        balls[id].GetComponent<Image>().sprite = selected;
        if (!CoreData.IsOpenBall(id))
        {
            selectedBtn.SetActive(false);
            // A child named "Video" marks a ball unlocked by ad. Any other locked ball is offered
            // for diamonds.
            if (balls[id].transform.Find("Video") != null)
            {
                videoBtn.SetActive(true);
                purchaseBtn.SetActive(false);
            }
            else
            {
                videoBtn.SetActive(false);
                purchaseBtn.SetActive(true);
            }
        }
        else
        {
            if (selectedid != id)
            {
                videoBtn.SetActive(false);
                purchaseBtn.SetActive(false);
                CoreData.SetSelectedBall(id);
            }
            else
            {
                this.Close();
            }
        }
        
        selectedid = id;
    }

    public void UnlockBall()
    {
        balls[selectedid].transform.Find("Lock").gameObject.SetActive(false);
        CoreData.SetOpenBall(selectedid);
        CoreData.SetSelectedBall(selectedid);
        videoBtn.SetActive(false);
        purchaseBtn.SetActive(false);
    }

    /// <summary>
    /// The balance is compared with the same BallPrice shown in priceText. Passing the negated
    /// price to UpdateDiamond deducts it.
    /// </summary>
    public void PayDiamonds()
    {
        if (CoreData.instance.GetDiamonds() >= RemoteVariables.BallPrice)
        {
            TopBar.instance.UpdateDiamond(-RemoteVariables.BallPrice);
            this.UnlockBall();
        }
        else
        {
            Util.ShowPopUp("NeedDiamonds");
        }
    }

    public void PlayVideo()
    {
        SoundManager.instance.PlayGameButton();
        // Only asks for the UNLOCKBALL reward ad and unlocks nothing itself.
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL);
    }
}
