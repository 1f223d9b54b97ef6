/*
 * Flies a sprite across the screen on a repeating 25-second cycle. RandomPosition picks a side,
 * turns the sprite 0 or 180 degrees about y, and places it at x ±350 with y between 125 and 250.
 * Update slides it 60 units a second toward the mirrored x and lifts y along a parabola.
 */
using UnityEngine;

public class SantaAnim : MonoBehaviour
{
	public Animator animator;
	public RectTransform rect;

    int positionX = 350;
    int positionY = 500;
    Vector2 endPositions;
    Vector2 startPositions;
    int direction;
    float v0 = 40f; // initial vertical velocity m/s
    float a = -3.5f; // acceleration due to gravity
    float startTime; // start time in seconds
   
    // Use this for initialization
    void Start()
	{
        RandomPosition();
	}

    void RandomPosition()
    {
        startTime = Time.time;
        Quaternion rotation = rect.transform.localRotation;
        if (Random.Range(0, 2) == 0)
        {
            direction = 1;
            rotation.eulerAngles = new Vector3(0f, 180f, 0f);
        }
        else
        {
            direction = -1;
            rotation.eulerAngles = Vector3.zero;
        }

        rect.transform.localRotation = rotation;
        startPositions = new Vector2(positionX * direction, Random.Range(positionY / 2f, positionY / 4f));

        endPositions = new Vector2(positionX* direction*-1, 0);
        rect.anchoredPosition = startPositions;
    }
    
    // Update is called once per frame
    void Update () {
        float t = Time.time - startTime;
        if (t > 25)
        {
            RandomPosition();
        }
        else
        {
            if(direction == 0)
            {
                return;
            }
            // Movement halts once the sprite has crossed the end x. Crossing 700 units takes about
            // 11.7 seconds, after which it waits for the reset.
            if ((rect.anchoredPosition.x > endPositions.x && direction == -1) || (rect.anchoredPosition.x < endPositions.x && direction == 1))
            {
                return;
            }
            rect.anchoredPosition -= Vector2.right* direction * Time.deltaTime * 60;
            Vector2 newPos = rect.anchoredPosition;
            // Height above start is v0·t + ½·a·t². At t 10 that is 400 − 175 = 225.
            newPos.y = v0 * t + .5f * a * t * t + startPositions.y;
            rect.anchoredPosition = newPos;
        }
    }
}
