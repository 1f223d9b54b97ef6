/*
 * Runs one round of the ball game. Update calls OnGame or OffGame each frame depending on the game
 * flag. A tap while the game UI is showing calls GameStart, and GameStop scores the run and opens
 * the tip, continue or game-over panel. Objects registered through addSubcriber receive the start,
 * per-frame, continue and game-over calls through callEvent, in the order they were added.
 */
using System.Collections;
using UnityEngine;

public class GameController : MonoBehaviour {

	public Vector3 ballPosition;
	private Quaternion ballRotation;
	public bool game;
	public int score,stars;
	public void callEvent(EventCall call)
	{
		foreach (GameSubscriber subscriber in gameSubcribers)
		{
			call(subscriber); 
		}
	}

	public int replayCount;
	public static GameController controller;
	public ParticleSystem streakPs;

	public ArrayList gameSubcribers;

	/// <summary>
	/// Awake runs before any Start, so objects that register in their own Start find the list and
	/// the static controller already set.
	/// </summary>
	private void Awake()
	{
		gameSubcribers = new ArrayList();
		controller = this;
		Input.multiTouchEnabled = false;
	}

	public void addSubcriber(GameSubscriber s)
	{
		gameSubcribers.Add(s);
	}

	private void Start () {
		controller = this;
		ballRotation = Ball.b.transform.localRotation;
		ballPosition = Ball.b.transform.position;

		if (SuperpoweredSDK.instance.IsReady())
		{
			GamePrepare();
		}
		else
		{
			Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG"), 1);
		}
	}

	private void Update()
	{
		if (game)
			OnGame();
		else
			OffGame();
	}

	/// <summary>
	/// Puts the ball back to the pose captured in Start, holding it in place with gravity off and
	/// its glow removed, and shows the UI that waits for the first tap. A streak effect named Snow
	/// keeps playing on this screen, while any other streak stays stopped until GameStart.
	/// </summary>
	public void GamePrepare()
	{
		score = 0;
		Ball.b.transform.position = ballPosition;
		Ball.b.transform.localRotation = ballRotation;
		Ball.b.gameObject.SetActive(true);
		Ball.b.ph.rb.useGravity = false;
		Ball.b.mr.material.SetColor("_EmissionColor", Color.black);
		QualitySettings.shadows = ShadowQuality.HardOnly;
		UIController.ui.gameui.SetActive(true);
		TopBar.instance.GamePrepare(); 
		Spawner.s.gamePrepare();
		if (streakPs != null)
		{
			streakPs.Clear();
			streakPs.Stop();
			if (streakPs.name == "Snow")
			{
				streakPs.Play();
			}
		}
	}

	public void GameStart()
	{
		game = true;
		badTouchCount = 0;
		badTouchStartTime = Time.time;
		callEvent((GameSubscriber s) => {
			s.gameStart();
		});
		// Enabling the physics component before Jump runs its OnEnable if it was disabled, which
		// restarts the jump timing that Jump builds on.
		Ball.b.ph.enabled = true;
		Ball.b.ph.rb.useGravity = true;
		Ball.b.ph.Jump();
		Spawner.s.MoveBlock(0);
		UIController.ui.gameui.SetActive(false);

		if (streakPs != null)
		{
			streakPs.Play();
		}
	}

	public void GameContinue()
	{
		// Physics2.OnEnable reads replayCount, and while it is above zero the ball keeps the speed
		// and endless mode of the previous run.
		replayCount++;
		Ball.b.mr.material.SetColor("_EmissionColor", Color.black);
		QualitySettings.shadows = ShadowQuality.HardOnly;
		UIController.ui.gameui.SetActive(true);
		if (!game)
		{
			callEvent((GameSubscriber s) => {
				s.gameContinue();
			});
		}
	}

	public void GameStop()
	{
		if (game)
		{
			if (CoreData.GetBestScore() < score)
			{
				CoreUser.instance.ReportScore(score, CoreData.instance.GetCurrentSong().path); 
			}
			// fullscore is the number of jump intervals in the song. For example, fullTime 60 and
			// time 0.5 give 120, so a score of 72 reaches 0.6 and earns 2 stars.
			float fullscore = Spawner.s.fullTime / Spawner.s.time;
			float percent = score / fullscore;
			stars = 0;
			if (percent >= 0.3f)
			{
				stars = 1;
			}

			if (percent >= 0.6f)
			{
				stars = 2;
			}

			if (percent >= 1f)
			{
				stars = 3;
			}

			game = false;

			// With three or more counted touches and a score under 30, the tip screen replaces the
			// continue offer unless the setting is OFF. The setting is then marked ON until a run
			// reaches 30.
			if (badTouchCount>=3 && score<30 && Configuration.GetWrongPlay()!="OFF")
			{
				UIController.ui.tipui.SetActive(true);
				replayCount = 0;
				AnalysticHelper.FireEvent(FIRE_EVENT.Wrong_Play);
				if (Configuration.GetWrongPlay() != "ON")
				{
					Configuration.SetWrongPlay("ON");
				}
			}
			else
			{
				if (score >= 30 && Configuration.GetWrongPlay() == "ON")
				{
					Configuration.SetWrongPlay("OFF");
					AnalysticHelper.FireEvent(FIRE_EVENT.Wrong_Play_Fixed);
				}

				// If no continue is offered, replayCount returns to zero so the next run starts
				// fresh.
				if (replayCount < RemoteVariables.MaxContinue && score>RemoteVariables.Block_Total)
				{
					UIController.ui.continueui.SetActive(true);
				}
				else
				{
					replayCount = 0;
					UIController.ui.gameover.SetActive(true);
					AdsManager.instance.RequestInterstitialVideo();
				}
			}

			callEvent((GameSubscriber s) => {
				s.gameOver();
			});
		}
	}

	void OnGame()
	{
		callEvent((GameSubscriber s) => {
			s.onGame();
		});
		GameInput();
	}

	void OffGame()
	{
		if (SuperpoweredSDK.instance.IsReady())
		{
			pos = Input.mousePosition;
			centerX = 0;
			callEvent((GameSubscriber s) => {
				s.offGame();
			});

			if (Input.GetMouseButtonDown(0) && UIController.ui.gameui.activeSelf)
			{
				GameStart();
			}
		}
	}

	// Game View Input
	private float destination;
	private int badTouchCount;
	private float badTouchStartTime;
	Vector2 pos;
	float centerX;
	/// <summary>
	/// Drag steering works in three steps. A press stores the pointer and the ball's x. Holding
	/// sets a target x shifted by the drag times FingerSpeed over the screen width. Every frame the
	/// ball then moves a fraction of the gap to that target.
	/// </summary>
	private void GameInput()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pos = Input.mousePosition;
			centerX = Ball.b.transform.position.x;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			// A release counts when it comes between half and twice a jump interval after the last
			// counted one, or after the run started, and each counted release restarts that
			// window.
			float t = Time.time - badTouchStartTime;
			float jt = Ball.b.ph.GetJumpTime();
			if (t < jt * 2f && t > jt / 2f)
			{
				badTouchCount++;
				badTouchStartTime = Time.time;
			}
		}
		if (Input.GetMouseButton(0))
		{
			destination = (centerX + (Input.mousePosition.x - pos.x) * RemoteVariables.FingerSpeed / Screen.width);
		}

		// For example, timeScale 1, bmp 100 and FingerSensitivity 4 close a quarter of the
		// remaining gap each frame.
		float move = Ball.b.ph.timeScale * (Spawner.s.bmp / 100f) * (destination - Ball.b.transform.position.x) / RemoteVariables.FingerSensitivity ;
		Ball.b.transform.position += Vector3.right * move;                           //dodge horizontally
		Ball.b.transform.Rotate(Vector3.right * Ball.b.ph.forwardSpeed + Vector3.up * move); //ball rotation
	}

	public delegate void EventCall(GameSubscriber s);
}
