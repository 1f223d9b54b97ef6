using UnityEngine;

/// <summary>
/// The game scene's panels, reached through the static ui.
/// </summary>
public class UIController : MonoBehaviour
{
    public static UIController ui;
    public GameObject gameui;
    public GameObject continueui;
    public GameObject tipui;
    public GameObject gameover;
    public MessagePopup messagePopup;

    void Awake()
    {
        ui = this;
    }
}
