/*
 * Animates one platform block: a fly-in from 100 units ahead, an optional side-to-side sweep, and
 * a short dip on SinkEffect. While the fly-in runs, Update does nothing else.
 */
using UnityEngine;

public class PlatformJoker : MonoBehaviour {

	bool forward = false;
	bool isMoving;
	float sinkTime = 0;
	public AnimationCurve curve;
	public AnimationCurve curve_moving;
	float flyTime;
	Vector3 flyStartPosition;
	Vector3 flyEndPosition;
	public float center;
	public float distance;
	float t = 0;
	float movingTime;

	public Vector3 move = new Vector3(0.1f, 0, 0);

	/// <summary>
	/// The sweep starts at t 0.5 around the current x and reaches Block_MaxDistance/2 to each side.
	/// Outside ping-pong mode, a block already beyond that reach is centred on the nearer edge.
	/// </summary>
	public void Moving(bool isMoving, bool forward = false,bool isPingPong=false)
	{
		this.isMoving = isMoving;
		this.forward = forward;
		t = 0.5f;
		center = transform.position.x;
		movingTime = RemoteVariables.Block_MovingTime / Ball.b.ph.timeScale;
		if (isPingPong)
		{
			distance = RemoteVariables.Block_MaxDistance / 2f;
		}
		else
		{
			distance = RemoteVariables.Block_MaxDistance/2f;
			if (Mathf.Abs(transform.position.x) > distance)
			{
				if (transform.position.x>0) center = distance;
				else center = -distance;
			}
		}
	}

	void Update () {
		if (flyTime>0)
		{
			// flyTime falls from 1 at five per second, so the fly-in lasts about 0.2 s, and the
			// first frame below zero snaps the block to its end position.
			flyTime -= Time.deltaTime*5;
			this.transform.position = flyEndPosition + Vector3.forward* 100f * Configuration.instance.defaultCurve.Evaluate(flyTime);
		}
		else
		if (flyTime < 0)
		{
			this.transform.position = flyEndPosition;
			flyTime = 0;
		}
		else
		{
			Vector3 p = this.transform.position;
			if (isMoving)
			{
				//------------------------left and right ------------------
				if (forward && t > 1f)
				{
					forward = false;
				}
				else if (!forward && t < 0f)
				{
					forward = true;
				}
				if (forward)
				{
					t += Time.deltaTime/movingTime;
					p.x = curve_moving.Evaluate(t) * distance + center;
				}
				else
				{
					t -= Time.deltaTime / movingTime;
					p.x = -1 * curve_moving.Evaluate(1-t) * distance + center;
				}
				this.transform.position = p;
			}

			if (sinkTime > 0f)
			{
				// The dip lasts about 1/7 s and sets y directly, keeping the x that the sweep
				// computed this frame.
				sinkTime = sinkTime - Time.deltaTime * 7f;
				float s = curve.Evaluate(sinkTime) * RemoteVariables.Block_Sag;
				p.y = s;
				this.transform.position = p;
			}
		}
	}

	public void SinkEffect()
	{
		sinkTime = 1;
	}

	public void FlyEffect()
	{
		if (GameController.controller.game)
		{
			flyTime = 1;
			flyEndPosition =this.transform.position;
			this.transform.position = this.transform.position + Vector3.forward * 100f;
		}
	}

	void OnDisable()
	{
		// Clearing both timers stops a re-enabled block from resuming a half-finished effect.
		sinkTime = 0;
		flyTime = 0;
	}
}
