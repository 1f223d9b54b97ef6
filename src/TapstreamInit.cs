/*
 * Creates the Tapstream tracker at startup with a default Config and the account credentials.
 */
using UnityEngine;

public class TapstreamInit : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Tapstream.Config cfg = new Tapstream.Config ();
        Tapstream.Create ("YOUR_TAPSTREAM_ACCOUNT", "YOUR_TAPSTREAM_SECRET", cfg);

    }


}
