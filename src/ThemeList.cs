/*
 * Runs a horizontal theme carousel. On wake it lays the items out 260 local units apart with the
 * default theme first, sorts the list by position, and caches the slot spacing in both anchored
 * and world units. Each frame while scrolling is allowed, Update finds the item nearest the centre
 * marker, eases the panel toward it unless a drag is under way, and rescales and tints that item
 * and its two neighbours. Drags, arrow buttons and taps move the panel to a slot, either at once
 * or through a smoothed coroutine tween. A tap on an already centred, usable theme freezes the
 * carousel until the component is enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThemeList : MonoBehaviour
{
    public static ThemeList instance;

    public RectTransform panel;
    public ScrollRect scrollRect;

    /// <summary>
    /// Theme items in on-screen order once Awake sorts them; the item at index i is centred when
    /// the panel's anchored x is i * -bttnDistance.
    /// </summary>
    public List<ThemeItem> bttn;
    public RectTransform center;

    /// <summary>
    /// World-space horizontal distance from each item to the centre marker, refilled every Update
    /// and sized to bttn.Count in Awake.
    /// </summary>
    public float[] distance;
    private bool dragging = false;
    /// <summary>
    /// Duration in seconds of the tweened moves started by flicks, taps and arrow buttons.
    /// </summary>
    private float clickSpeed = 0.4f;

    /// <summary>
    /// Slot spacing in the panel's anchored units, held as an int, so the half and quarter slots
    /// below use integer division.
    /// </summary>
    private int bttnDistance;
    private int minButtonNum = 0;
    private float startDragAnchored;
    private float startDragTime;
    /// <summary>
    /// The same spacing in world units, used to turn a world distance into a fraction of a slot; if
    /// it is not positive, SetAttributes measures it again.
    /// </summary>
    private float realDistance;

    /// <summary>
    /// Starts at -1 to force the first refresh; after that scale and tint are recomputed only when
    /// the panel's x has changed.
    /// </summary>
    private float previousAnchored = -1;
    private bool allowScroll = true;

    private void Awake()
    {
        // Swap save theme place at beginning.
        bttn[RemoteVariables.DefaultTheme].transform.localPosition = Vector3.zero;
        bttn[RemoteVariables.DefaultTheme].transform.SetAsFirstSibling();

        // Every other item takes the next 260-unit slot in list order: with default theme 2 of
        // four items, items 0, 1 and 3 land at 260, 520 and 780, and item 2 at 0.
        int baseDistance = 0;

        for (int i = 0; i < bttn.Count; i++)
        {
            if (i != RemoteVariables.DefaultTheme)
            {
                baseDistance += 260;
                bttn[i].transform.localPosition = Vector3.right * baseDistance;
            }
        }

        // Sorting by x makes list index equal slot index, which every index-times-spacing target
        // below relies on.
        bttn.Sort((x, y) => x.transform.localPosition.x.CompareTo(y.transform.localPosition.x));
        distance = new float[bttn.Count];

        // Needs at least two items; both spacings are measured between the first two after
        // sorting.
        bttnDistance = (int)Mathf.Abs(bttn[1].GetComponent<RectTransform>().anchoredPosition.x - bttn[0].GetComponent<RectTransform>().anchoredPosition.x);
        realDistance = Mathf.Abs(bttn[1].transform.position.x - bttn[0].transform.position.x);

        instance = this;
    }

    void Start()
    {
        for (int i = 0; i < bttn.Count; i++)
        {
            // Centres the saved theme without animation; if no item's id matches, the panel stays
            // where it is.
            if (bttn[i].id == CoreData.GetSelectedTheme())
            {
                SetSelectedItem(i);
                break;
            }
        }
    }

    void OnEnable()
    {
        // Showing the themes tab again unlocks a carousel that a tap on the centred theme locked.
        allowScroll = true;
        scrollRect.enabled = true;
    }

    void Update()
    {
        if (allowScroll)
        {
            // Update Distance
            for (int i = 0; i < bttn.Count; i++)
            {
                distance[i] = Mathf.Abs(center.transform.position.x - bttn[i].transform.position.x);
            }

            // Update Nearest Button
            float minDistance = Mathf.Min(distance);

            for (int i = 0; i < bttn.Count; i++)
            {
                if (minDistance == distance[i])
                {
                    minButtonNum = i;
                }
            }

            // Scroll To Nearest Button
            if (!dragging)
            {
                // Target is minus slot index times spacing, e.g. item 3 with spacing 260 pulls the
                // panel toward -780.
                LerpToBttn(minButtonNum * -bttnDistance);
            }

            // Update UI
            if (previousAnchored != panel.anchoredPosition.x || previousAnchored == -1)
            {
                SetAttributes(minButtonNum, distance[minButtonNum]);

                if (minButtonNum > 0)
                {
                    SetAttributes(minButtonNum - 1, distance[minButtonNum - 1]);
                }

                if (minButtonNum < bttn.Count - 1)
                {
                    SetAttributes(minButtonNum + 1, distance[minButtonNum + 1]);
                }

                previousAnchored = panel.anchoredPosition.x;
            }
        }
    }

    private void SetAttributes(int i, float diff)
    {
        if (realDistance > 0)
        {
            // rate is the distance in slots: an item one full slot away gets scale 1 - 1/3 ≈ 0.67
            // and colour value 0, while the centred item gets scale 1 and value 1.
            float rate = diff / realDistance;

            float sizerate = rate / 3;
            Vector3 scale = new Vector3(1, 1, 1);
            scale.x = (1 - sizerate);
            scale.y = scale.x;

            bttn[i].transform.localScale = scale;

            bttn[i].SetColor(1 - rate);
        }
        else
        {
            // With no usable world spacing, it is measured again and this frame's scale and tint
            // are skipped.
            realDistance = Mathf.Abs(bttn[1].transform.position.x - bttn[0].transform.position.x);
        }
    }

    private void LerpToBttn(int position)
    {
        if (allowScroll)
        {
            // Covers a share of the remaining gap each frame, deltaTime * 10, about 0.17 at 60
            // fps, so the motion slows as the panel nears its slot.
            float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * 10f);
            Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);
            panel.anchoredPosition = newPosition;
        }
    }

    private void MoveToBttn(int position, float time = 0)
    {
        if (allowScroll)
        {
            Vector2 newPosition = panel.anchoredPosition;
            newPosition.x = position;

            // A time of zero jumps straight to the slot; otherwise a tween coroutine moves the
            // panel there over that many seconds.
            if (time == 0)
            {
                panel.anchoredPosition = newPosition;
            }
            else
            {
                StartCoroutine(Translation(panel.anchoredPosition, newPosition, time));
            }
        }
    }

    public void StartDrag()
    {
        // Stops Update's snap while the finger moves and records where and when the drag began,
        // for the flick test in EndDrag.
        dragging = true;
        startDragAnchored = panel.anchoredPosition.x;
        startDragTime = Time.time;
    }

    public void EndDrag()
    {
        float distance = Mathf.Abs(panel.anchoredPosition.x - startDragAnchored);

        // A flick is a drag under 0.3 s that moved more than 1 unit but less than half a slot;
        // with spacing 260, a 40-unit move in 0.2 s steps one item, while a 150-unit move is left
        // to the snap.
        if (Time.time - startDragTime < 0.3f && distance > 1 && distance < bttnDistance / 2)
        {
            // A rising x shifts the content right, which brings the previous item toward the
            // centre.
            if (panel.anchoredPosition.x - startDragAnchored > 0)
            {
                SetSelectedItem(minButtonNum - 1, true);
            }
            else
            {
                SetSelectedItem(minButtonNum + 1, true);
            }
        }
        // After a flick too: the step's tween writes the panel after Update's snap each frame, so
        // it leads until it ends, and the snap then holds the new item.
        dragging = false;
    }

    public void SetSelectedItem(int num, bool effect = false)
    {
        // An index past either end, as from a flick at the first or last item, selects nothing and
        // only clears the drag flag.
        if (num >= 0 && num < bttn.Count)
        {
            minButtonNum = num;

            if (effect)
                MoveToBttn(minButtonNum * -bttnDistance, clickSpeed);
            else
                MoveToBttn(minButtonNum * -bttnDistance);
        }
        else
        {
            dragging = false;
        }
    }

    public void MapClicked(int num)
    {
        if (allowScroll)
        {
            // A tap on another item only scrolls to it; only a tap on the item already centred can
            // lock the carousel.
            if (num != minButtonNum)
            {
                minButtonNum = num;
                MoveToBttn(num * -bttnDistance, clickSpeed);
            }
            else if (bttn[minButtonNum].status == THEME_STATUS.OPENED || bttn[minButtonNum].status == THEME_STATUS.CURRENT)
            {
                // Locked until the themes tab is shown again (OnEnable).
                allowScroll = false;
                scrollRect.enabled = false;
            }
        }
    }

    private IEnumerator Translation(Vector3 startPos, Vector3 endPos, float value)
    {
        // value is the duration in seconds; SmoothStep clamps t, so the last frame lands exactly
        // on endPos even when t overshoots 1.
        float rate = 1.0f / value;
        float t = 0.0f;

        while (t < 1.0f)
        {
            t += Time.deltaTime * rate;
            panel.anchoredPosition = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return 0;
        }
    }

    public void NextBtn()
    {
        if (bttn.Count > minButtonNum + 1)
        {
            minButtonNum++;
            MoveToBttn(minButtonNum * -bttnDistance, clickSpeed);
        }
        else
        {
            // At the last item the panel is pushed a quarter slot past it; once the tween ends,
            // Update's lerp pulls it back, giving a bounce.
            MoveToBttn(minButtonNum * -bttnDistance - bttnDistance / 4, clickSpeed);
        }
    }

    public void PrevBtn()
    {
        if (minButtonNum - 1 >= 0)
        {
            minButtonNum--;
            MoveToBttn(minButtonNum * -bttnDistance, clickSpeed);
        }
        else
        {
            // Same bounce at the first item, a quarter slot the other way.
            MoveToBttn(minButtonNum * -bttnDistance + bttnDistance / 4, clickSpeed);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);

        SoundManager.instance.PlayGameButton();
        HomeManager.instance.ShowHome();
    }

    public void UnlockTheme()
    {
        // Acts on whichever item is centred now.
        bttn[minButtonNum].UnlockTheme();
        bttn[minButtonNum].SelectTheme(true);
    }

    public void UnSelectTheme()
    {
        for (int i = 0; i < bttn.Count; i++)
        {
            // Matches the saved theme by id, not by list index, since Awake reorders the list.
            if (bttn[i].id == CoreData.GetSelectedTheme())
            {
                bttn[i].UnSelect();
                break;
            }
        }
    }
}
