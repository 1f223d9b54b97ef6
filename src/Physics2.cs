/*
 * Moves the ball and sets its look in time with the music. Each Jump call checks itself against a
 * running schedule of bounce times and either rejects the call or sets gravity and upward speed so
 * the ball lands on the next beat. Update moves the ball forward one Block_Span per bounce at a
 * time scale shared with the music player, and that scale can rise over the song after UpSpeed.
 * During the first pass through the song, the trail, smoke, light and ball glow grow from faint to
 * the selected ball's colours.
 */
using UnityEngine;

public class Physics2 : MonoBehaviour {

  

    Vector3 playerPosition;

    public float vspeed;
    public float forwardSpeed;
    public float trustTime;
    private float speedUpTime;
    public Rigidbody rb;
    public ParticleSystem trailParticleSystem;
    ParticleSystem.ColorOverLifetimeModule colorModule;
    ParticleSystem.EmissionModule emiModule;
    ParticleSystem.ShapeModule shapeModule;
    ParticleSystem smokeParticleSystem;
    ParticleSystem.MainModule smokeMainModule;
    float beginTime;
    public int endlessMode;
    Gradient trailGradient;
    ParticleSystem.MinMaxGradient mmGradient;
    public GradientColorKey[] colorKeys;
    public GradientAlphaKey[] alphaKeys;
    public Light roundLight;

    /// <summary>
    /// trailGradient keeps the full-strength target, and colorKeys and alphaKeys start from it
    /// before UpTrailerEffect rewrites them by the same index.
    /// </summary>
    private void Awake()
    {
        if (trailParticleSystem != null)
        {
            smokeParticleSystem = trailParticleSystem.transform.GetChild(0).GetComponent<ParticleSystem>();
            shapeModule = smokeParticleSystem.shape;
            smokeMainModule = smokeParticleSystem.main;
            trailGradient = CoreData.instance.ballGradient[CoreData.GetSelectedBall()];
            colorModule = trailParticleSystem.colorOverLifetime;
            emiModule = trailParticleSystem.emission;
            mmGradient = colorModule.color;
            colorKeys = trailGradient.colorKeys;
            alphaKeys = trailGradient.alphaKeys;
        }
    }

    void OnEnable()
    {
        // A replayCount of zero marks a fresh run, so speed, endless mode and trail look are
        // reset. The jump schedule below restarts in every case.
        if (GameController.controller.replayCount == 0)
        {
            UpdateTimeScale(1);
            speedUpTime = 0;
            timeScaleRoot = 1;
            endlessMode = 0;   //random mode
            trailParticleSystem.transform.position = this.transform.position;
            UpTrailerEffect(0);
            emiModule.rateOverDistance = new ParticleSystem.MinMaxCurve(0);
        }
        trustTime = 0;
        Ball.b.Reset();
        beginTime = Time.time;
        trailParticleSystem.Clear();
        trailParticleSystem.Play();
        QualitySettings.shadows = ShadowQuality.HardOnly;
    }


    private void OnDisable()
    {
        if (trailParticleSystem != null)
        {
            trailParticleSystem.Stop();
            roundLight.range = 0;
        }
    }

    /// <summary>
    /// t runs from 0 at the start of the song to 1 at its end. At t = 0.5, for example, the
    /// emission rate is 40, each alpha sits halfway between a fifteenth and its full value, and the
    /// light range is 1.9.
    /// </summary>
    private void UpTrailerEffect(float t)
    {
        emiModule.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Lerp(30, 50, t));
        for (int i=0;i< colorKeys.Length; i++)
        {
            colorKeys[i].color = Color.Lerp(Color.white, trailGradient.colorKeys[i].color, t);
        }

        for (int i = 0; i < alphaKeys.Length; i++)
        {
            alphaKeys[i].alpha = Mathf.Lerp(trailGradient.alphaKeys[i].alpha / 15, trailGradient.alphaKeys[i].alpha, t);
        }

        mmGradient.gradient.colorKeys = colorKeys;
        mmGradient.gradient.alphaKeys = alphaKeys;
        colorModule.color = mmGradient; 
        shapeModule.radius = Mathf.Lerp(0.01f, 0.3f, t);


        smokeMainModule.startLifetime = new ParticleSystem.MinMaxCurve(Mathf.Lerp(0.15f, 0.3f, t));
        roundLight.range = Mathf.Lerp(minRange, maxRange, t);
        roundLight.color = colorKeys[0].color;
        Ball.b.mr.material.SetColor("_EmissionColor",Color.Lerp(Color.black, trailGradient.colorKeys[colorKeys.Length-1].color, t));

    }

    void Update()
    {
        if (GameController.controller.game)
        {
            playerPosition = transform.position;
            playerPosition.z = playerPosition.z + forwardSpeed * Time.deltaTime;
            transform.position = playerPosition;
            if (trailParticleSystem != null)
            {
                trailParticleSystem.transform.position = this.transform.position;
            }
        }
    }

    public bool Jump()
    {
        // Once the song has stopped and the score is past Block_Total, the music restarts and
        // endlessMode advances. The schedule resets and the current speed becomes the base for
        // further speed-up.
        if (!SuperpoweredSDK.instance.IsPlaying() && GameController.controller.score > RemoteVariables.Block_Total)
        {
            Spawner.s.PlayMusic(false);
            trustTime = 0;
            speedUpTime = 0;
            beginTime = Time.time;
            timeScaleRoot = timeScale;
            endlessMode++;
        }

        //change the trail
        if (endlessMode == 0 && trailParticleSystem != null)
        {
            float percent = SuperpoweredSDK.instance.GetPosition() /SuperpoweredSDK.instance.musicLength;
            UpTrailerEffect(percent);
        }
        else
        {
            //!For Performance
            Ball.b.mr.material.SetColor("_EmissionColor", trailGradient.colorKeys[colorKeys.Length-1].color);
            QualitySettings.shadows = ShadowQuality.Disable;
        }
       

        //Speed calculate
        if (speedUpTime>0 || timeScale>1){
            UpdateTimeScale(GetTimeScale());
        }

        Vector3 bspeed = rb.velocity;
        float jumpInterval = Spawner.s.time/timeScale;

        //Jump calculate
        trustTime += jumpInterval;
        // trustTime is when this bounce should land, measured from beginTime. For example, 2.0 at
        // 1.6 s elapsed leaves a jumpTime of 0.4.
        float jumpTime = trustTime - (Time.time - beginTime);
        // A bounce shorter than 80% or longer than 120% of the interval is taken back off the
        // schedule, nothing is launched, and the method returns false.
        if (jumpTime < jumpInterval * 0.8f)
        {
            trustTime -= jumpInterval;
            return false;
        }
        if (jumpTime > jumpInterval * 1.2f)
        {
            trustTime -= jumpInterval;
            jumpTime = jumpTime / 2;
            return false;
        }

        // For a flight time T, gravity -8h/T² and upward speed 4h/T make the ball peak at
        // JumpHeight h after T/2 and land after T. For example, h 2 and T 0.5 give gravity -64 and
        // speed 16. The gravity change applies scene-wide.
        float g = -(8f * RemoteVariables.JumpHeight) / (jumpTime * jumpTime);
        Vector3 m = Physics.gravity;
        m.y = g;
        Physics.gravity = m;

        bspeed.y = Mathf.Abs(jumpTime / 2 * Physics.gravity.y);
        rb.velocity = bspeed;
        Spawner.s.savedMusicTime = SuperpoweredSDK.instance.GetPosition();

        return true;
    }

	public float GetJumpTime()
	{
		return Spawner.s.time / timeScale;
	}

	float maxRange = 2.2f;
	float minRange = 1.6f;

	//Music Spped
	public float timeScale = 1f;
	public float timeScaleRoot = 1f;
	/// <summary>
	/// Ties forward speed to one Block_Span per bounce and sets music playback to the same scale,
	/// which keeps blocks on the beat.
	/// </summary>
	public void UpdateTimeScale(float scale)
	{
		timeScale = scale;
		forwardSpeed = RemoteVariables.Block_Span / GetJumpTime();
		SuperpoweredSDK.instance.SetSpeed(timeScale);
	}
	public void UpSpeed()
	{
		speedUpTime = Spawner.s.GetMusicTime();
	}
	/// <summary>
	/// Adds up to UpSpeedMax - 1 linearly over one song length from the UpSpeed mark. For example,
	/// base 1 and UpSpeedMax 1.5 give 1.25 halfway through. A music time before the mark gets the
	/// full increase.
	/// </summary>
	private float GetTimeScale()
	{
		float spedupTime = Spawner.s.GetMusicTime()- speedUpTime;
		if (spedupTime >= 0)
		{
			return timeScaleRoot + (spedupTime/ SuperpoweredSDK.instance.musicLength) * (RemoteVariables.UpSpeedMax - 1);
		}
		else
		{
			return timeScaleRoot + (RemoteVariables.UpSpeedMax - 1);
		}

	}
}
