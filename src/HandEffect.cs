/*
 * Makes the two hand particle trails follow the horizontal direction of movement.
 */
using UnityEngine;

public class HandEffect : MonoBehaviour {

    public ParticleSystem left;
    public ParticleSystem right;
    ParticleSystem.EmissionModule leftEmi;
    ParticleSystem.EmissionModule rightEmi;
    float x;
	// Use this for initialization
	void Start () {
        // Emission modules act on their systems, so setting rateOverTime on these copies changes
        // live emission.
        leftEmi = left.emission;
        rightEmi = right.emission;
    }
	
	// Update is called once per frame
	void Update () {
        if (left.isPlaying)
        {
            // x holds the previous frame's position. If it has grown, only right emits at 1.8 per
            // second; otherwise, including no movement, only left does.
            if (transform.position.x - x > 0)
            {
                leftEmi.rateOverTime = new ParticleSystem.MinMaxCurve(0);
                rightEmi.rateOverTime = new ParticleSystem.MinMaxCurve(1.8f);
            }
            else
            {
                leftEmi.rateOverTime = new ParticleSystem.MinMaxCurve(1.8f);
                rightEmi.rateOverTime = new ParticleSystem.MinMaxCurve(0);
            }
            x = transform.position.x;
        }
    }
}
