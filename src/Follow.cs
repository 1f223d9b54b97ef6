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
                // bmp / 2500 is the share of the z gap closed each frame; for example 125 bmp
                // closes 5% of it.
                position.z += Spawner.s.bmp / 2500 * deltaZ;

                                    transform.position = position;

                
            }
        }
    }
}
