/*
 * Starts both hand particle trails 0.1 seconds after this gameplay UI is enabled and stops them
 * whenever it is disabled.
 */
using UnityEngine;
using System.Collections;

public class GameUI : MonoBehaviour {
    public HandEffect handEffect; 
    void OnEnable()
    {
        StartCoroutine(DelayPlay());
    }

    IEnumerator DelayPlay()
    {
        yield return new WaitForSeconds(0.1f);
        handEffect.left.Play();
        handEffect.right.Play();
    }

    void OnDisable()
    {
        handEffect.left.Stop();
        handEffect.right.Stop();
    }
}
