using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Camera follow: eases x toward the ball, keeps the starting height, and moves z at a rate that
/// scales with the song's bmp.
/// </summary>
public class Follow : MonoBehaviour
{
    public GameObject aim;
    Vector3 position;
    private float y;
    private float deltaZ;
	public RectTransform bgRectTransform;
	public RectTransform overlayRectTransform;
	// Use this for initialization
	void Awake ()
	{
		y = transform.position.y;
	}

    // Update is called once per frame
    void Update()
    {
        if (GameController.controller.game)
        {
            {
                position = transform.position;
                // Covers a fixed fraction of the x gap each frame, so the result depends on the
                // frame rate.
                float deltaX = (aim.transform.position.x - transform.position.x) * RemoteVariables.CammeraFollowSpeed;
                position.x += deltaX;
                position.y = y;
                deltaZ = aim.transform.position.z - transform.position.z;
                // If bmp is an int, bmp / 2500 is integer division and is 0 below 2500; for
                // example 2500 gives a factor of 1, so the camera closes the whole z gap every
                // frame.
                position.z += Spawner.s.bmp / 2500 * deltaZ;

                                    transform.position = position;

                
            }
        }
    }
}
