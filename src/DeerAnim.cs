/*
 * Animates a UI deer walking right across fixed x waypoints. It stops at a random early waypoint
 * to eat for a while, then walks to the far end. When it passes the last waypoint it wraps to the
 * start and picks a new stop.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeerAnim : MonoBehaviour
{
    public Animator animator;
    public RectTransform rect;
    int[] positions;
    int nextPositions;
    public Image sr;
    float eatTime;
    // Start is called before the first frame update
    void Start()
    {
        // Waypoint x values in anchored units; the first is the respawn point and the last is the
        // exit.
        positions = new int[] { -50, 70, 292, 426, 536 };
        // Integer Random.Range excludes its upper bound, so the first stop is index 1 or 2 (x 70
        // or 292).
        Walk(Random.Range(1, positions.Length - 2));
    }

    // Update is called once per frame
    void Update()
    {
        // Past the last waypoint, the deer jumps back to the first and chooses a new stop.
        if (rect.anchoredPosition.x > positions[positions.Length - 1])
        {
            Vector2 p = rect.anchoredPosition;
            p.x = positions[0];
            rect.anchoredPosition = p;
            Walk(Random.Range(1, positions.Length - 2));
        }
        else
        if (rect.anchoredPosition.x < positions[nextPositions])
        {
            // Walks at 40 units per second until reaching the target x.
            rect.anchoredPosition += Vector2.right * Time.deltaTime * 40;
        }
        else
        if (eatTime == 0)
        {
            // Eats for 6 to 11 whole seconds, since the integer upper bound is excluded; eatTime
            // of zero means no meal is scheduled.
            eatTime = Time.time + Random.Range(6,12);
            animator.Play("Eat");
        }
        else
        if (eatTime < Time.time)
        {
            // After eating, it heads for the exit waypoint, which leads to the wrap above.
            eatTime = 0;
            Walk(positions.Length - 1);
            animator.StopPlayback();
        }
    }

    public void Walk(int i)
    {
        nextPositions = i;
        animator.Play("Walk");
    }
}
