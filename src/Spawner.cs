/*
 * Places, recycles and colours the platform tiles that the ball lands on, timed to the current
 * song, and drives the song's playback. Awake builds a pool of Block_Total tiles plus a hidden
 * pool of clone tiles from the block prefab. gamePrepare resets them and lays out the first row
 * through generate and spawn. Each landing calls MoveBlock, which moves the front tile to the back
 * of blockList and starts Hit; after one and a half jump times Hit respawns that tile further
 * along z. spawnCount picks the lane and the gameplay mode, normal or two or three lanes with
 * clone tiles, while currentBg ties the tile colours to the background images that crossfade near
 * the end of the song.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using Random = UnityEngine.Random;

public class Spawner : MonoBehaviour, GameSubscriber
{
	private void Awake()
	{
		// Publishes this instance through the static s field; a later Spawner's Awake replaces it.
		Spawner.s = this;
		this.themeId = CoreData.GetSelectedTheme();
		this.song = CoreData.instance.GetCurrentSong();
		// GRID3 activates up to two clones per spawned row, so this is two per tile plus two
		// spare; Block_Total 10 gives 22, replacing the inspector value.
		this.cloneTotal = RemoteVariables.Block_Total * 2 + 2;
		this.bmp = this.song.bmp;
		this.delayTime = this.song.startTime;
		// Without a ready audio player, neither the pools nor the lane tables are built.
		if (SuperpoweredSDK.instance.IsReady())
		{
			float maxDistance = RemoteVariables.Block_MaxDistance;
			if (this.song.type == SONGTYPE.OPEN.ToString())
			{
				maxDistance -= 1f;
			}
			// Normal-mode lanes: nine of the thirteen entries are the edge value, so a uniform
			// pick lands on the edge 9/13 of the time; spawn may mirror positive values to the
			// left. OPEN songs pull the edge one unit in.
			this.xPositions = new float[]
			{
				0f,
				1f,
				2f,
				3f,
				maxDistance - 1f,
				maxDistance,
				maxDistance,
				maxDistance,
				maxDistance,
				maxDistance,
				maxDistance,
				maxDistance,
				maxDistance
			};
			// Grid lanes are left, centre and right, half a unit beyond the normal edge, so a
			// mirrored right lane equals the left one exactly.
			this.xClonePositions = new float[]
			{
				-(RemoteVariables.Block_MaxDistance + 0.5f),
				0f,
				RemoteVariables.Block_MaxDistance + 0.5f
			};
			// Seconds per beat: 120 beats per minute gives 0.5.
			this.time = 60f / this.bmp;
			// Number of spawns per gameplay mode, e.g. 30 seconds at 0.5 s per beat gives 60.
			// Change_GamePlay must last at least one beat, otherwise this is 0 and the division in
			// spawn throws.
			this.changePoint = (int)(RemoteVariables.Change_GamePlay / this.time);
			// A start offset longer than a beat is cut by one beat, e.g. 1.2 s at 0.5 s per beat
			// becomes 0.7 s.
			if (this.delayTime > this.time)
			{
				this.delayTime -= this.time;
			}
			this.fullTime = SuperpoweredSDK.instance.musicLength - this.delayTime;
			this.blockScale = this.block.transform.Find("Square").localScale;
			this.blockList = new List<Block>();
			this.cloneList = new List<Block>();
			if (this.blockList.Count == 0)
			{
				// The prefab already in the scene becomes blockList[0], followed by Block_Total -
				// 1 copies; clones are made inactive.
				this.InsertBlock(this.block, false);
				for (int i = 1; i < RemoteVariables.Block_Total; i++)
				{
					GameObject block = UnityEngine.Object.Instantiate<GameObject>(this.block);
					this.InsertBlock(block, false);
				}
				for (int j = 0; j < this.cloneTotal; j++)
				{
					GameObject clone = UnityEngine.Object.Instantiate<GameObject>(this.block);
					clone.SetActive(false);
					this.InsertBlock(clone, true);
				}
			}
			this.blockPosition = this.block.transform.position;
			this.colorMap = new List<Color[]>();
			// colors is read as pairs; with 5 entries, two pairs are made and the last entry is
			// left out.
			for (int k = 0; k < this.colors.Length / 2; k++)
			{
				Color[] item = new Color[]
				{
					this.colors[k * 2],
					this.colors[k * 2 + 1]
				};
				this.colorMap.Add(item);
			}
			// A text tile spans both edge lanes plus one tile width; ClearText and UpdateBlockSize
			// recognise text tiles by this width.
			this.scaleTextSize.x = RemoteVariables.Block_MaxDistance * 2f + this.blockList[0].sq.transform.localScale.x;
		}
	}

	private void Start()
	{
		GameController.controller.addSubcriber(this);
	}

	public void spawn(Block bl)
	{
		GAME_PLAY gamePlay = GAME_PLAY.NORMAL;
		// Uses the count before the increment below. With changePoint 60, spawns 0-59 are normal,
		// 60-119 GRID2, 120-179 GRID3, and 180 starts normal again.
		int mode = this.spawnCount / this.changePoint % 3;
		if (mode == 1)
		{
			gamePlay = GAME_PLAY.GRID2;
		}
		else if (mode == 2)
		{
			gamePlay = GAME_PLAY.GRID3;
		}
		if (this.song.type == SONGTYPE.OPEN.ToString())
		{
			gamePlay = GAME_PLAY.NORMAL;
		}
		float[] positions = this.xPositions;
		if (gamePlay != GAME_PLAY.NORMAL)
		{
			positions = this.xClonePositions;
		}
		int index = 0;
		Vector3 position = bl.obj.transform.position;
		this.spawnCount++;
		// Each spawn moves one Block_Span further, so the fifth tile sits at 5 spans.
		position.z = RemoteVariables.Block_Span * this.spawnCount;
		if (this.spawnCount <= 2)
		{
			position.x = 0f;
		}
		else
		{
			// The third tile takes one of the last two entries: the edge in the normal table,
			// centre or right in the grid table.
			if (this.spawnCount == 3)
			{
				index = UnityEngine.Random.Range(positions.Length - 2, positions.Length);
			}
			else
			{
				index = UnityEngine.Random.Range(0, positions.Length);
			}
			// After a tile on the right, a positive pick flips left with chance 3 in 4, making a
			// zig-zag; zero is never mirrored.
			if (this.prevPosX > 0f && positions[index] > 0f && UnityEngine.Random.Range(0, 4) != 0)
			{
				position.x = -positions[index];
			}
			else
			{
				position.x = positions[index];
			}
			this.prevPosX = position.x;
		}
		bool moving = false;
		bool direction = UnityEngine.Random.Range(0, 2) == 0;
		// Moving tiles occur only in normal mode on non-OPEN songs, in endless mode or when the
		// remote setting allows them outside it, then with chance 1 in 10 once past UpSpeedScore.
		if (this.song.type != SONGTYPE.OPEN.ToString() && gamePlay == GAME_PLAY.NORMAL && (Ball.b.ph.endlessMode > 0 || (Ball.b.ph.endlessMode == 0 && RemoteVariables.Block_EndlessMovingOnly == 0)))
		{
			moving = (UnityEngine.Random.Range(0, 10) == 0 && this.spawnCount > RemoteVariables.UpSpeedScore);
		}
		bool showText = false;
		if (this.spawnCount > RemoteVariables.Block_Total)
		{
			// Shown once per game, once playback is within Block_Total - 2 beats of the end; 10
			// tiles at 0.5 s per beat means the last 4 seconds.
			if (!this.showedEndlessModeText && SuperpoweredSDK.instance.GetPosition() > SuperpoweredSDK.instance.musicLength - this.time * (RemoteVariables.Block_Total - 2))
			{
				bl.text.text = LocalizationManager.instance.GetLocalizedValue("ENDLESS_MODE");
				showText = true;
				this.showedEndlessModeText = true;
			}
			if (this.spawnCount == this.bestScore)
			{
				if (!showText)
				{
					bl.text.text = LocalizationManager.instance.GetLocalizedValue("NEW_HIGHSCORE");
					showText = true;
				}
				else
				{
					// The endless text took this tile, so the high-score text moves to the next
					// one.
					this.bestScore++;
				}
			}
		}
		// A text tile is centred, kept still, widened, and its perfect animation is hidden.
		if (showText)
		{
			bl.text.gameObject.SetActive(true);
			position.x = 0f;
			moving = false;
			bl.sq.transform.localScale = this.scaleTextSize;
			bl.anim.gameObject.SetActive(false);
			bl.obj.transform.position = position;
		}
		else
		{
			this.ClearText(bl);
			bl.obj.transform.position = position;
		}
		if (this.spawnCount > RemoteVariables.Block_Total)
		{
			// One diamond object is moved between tiles. Random.Range excludes the maximum, so
			// with rate 20 and timeScale 1 the chance is 1 in 20; no diamond is placed on text
			// tiles or during the first row.
			if (!showText && !this.diamond.activeSelf && UnityEngine.Random.Range(0, (int)(RemoteVariables.DiamondsRate * Ball.b.ph.timeScale)) == 1)
			{
				this.diamond.SetActive(true);
				this.diamond.transform.SetParent(bl.obj.transform, false);
			}
		}
		else
		{
			this.diamond.SetActive(false);
		}
		if (Ball.b.ph.endlessMode > 0)
		{
			// Endless mode recolours the tile, undoing the burned colour set by BurnBlock.
			bl.ma.color = this.colors[this.currentBg];
		}
		bl.pj.Moving(moving, direction, gamePlay != GAME_PLAY.NORMAL);
		if (gamePlay == GAME_PLAY.GRID3 && !showText)
		{
			// Each lane not taken by the tile gets the first inactive clone, two clones per row;
			// if none is free, that lane stays empty.
			for (int i = 0; i < positions.Length; i++)
			{
				if (!Mathf.Approximately(position.x, positions[i]))
				{
					for (int j = 0; j < this.cloneTotal; j++)
					{
						if (!this.cloneList[j].obj.activeSelf)
						{
							Vector3 clonePosition = position;
							clonePosition.x = positions[i];
							this.cloneList[j].obj.transform.position = clonePosition;
							this.cloneList[j].obj.SetActive(true);
							this.cloneList[j].pj.Moving(moving, direction, gamePlay != GAME_PLAY.NORMAL);
							break;
						}
					}
				}
			}
		}
		else if (gamePlay == GAME_PLAY.GRID2 && !showText)
		{
			// Stays 0 if no lane matches.
			int lane = 0;
			for (int k = 0; k < positions.Length; k++)
			{
				if (Mathf.Approximately(position.x, positions[k]))
				{
					lane = k;
					break;
				}
			}
			for (int l = 0; l < this.cloneTotal; l++)
			{
				if (!this.cloneList[l].obj.activeSelf)
				{
					Vector3 clonePosition = position;
					// A tile on an outer lane gets its clone in the centre; a centred tile gets
					// one on a random side.
					if (lane == 0 || lane == 2)
					{
						clonePosition.x = positions[1];
					}
					else if (UnityEngine.Random.Range(0, 2) == 0)
					{
						clonePosition.x = positions[0];
					}
					else
					{
						clonePosition.x = positions[2];
					}
					this.cloneList[l].obj.transform.position = clonePosition;
					this.cloneList[l].obj.SetActive(true);
					this.cloneList[l].pj.Moving(moving, direction, gamePlay != GAME_PLAY.NORMAL);
					break;
				}
			}
		}
		else
		{
			bl.pj.FlyEffect();
		}
	}

	/// <summary>
	/// Restores a normal tile width by copying the first of blockList[0..2] that is not text-wide,
	/// so any growth from UpdateBlockSize is kept.
	/// </summary>
	private void ClearText(Block bl)
	{
		bl.text.gameObject.SetActive(false);
		if (!Mathf.Approximately(this.blockList[0].sq.transform.localScale.x, this.scaleTextSize.x))
		{
			bl.sq.transform.localScale = this.blockList[0].sq.transform.localScale;
		}
		else if (this.blockList[1].sq.transform.localScale.x != this.scaleTextSize.x)
		{
			bl.sq.transform.localScale = this.blockList[1].sq.transform.localScale;
		}
		else
		{
			bl.sq.transform.localScale = this.blockList[2].sq.transform.localScale;
		}
		bl.anim.gameObject.SetActive(true);
	}

	/// <summary>
	/// Caches the tile's child components. Clones lose their text, particle and animation children,
	/// keeping only the square, which is tagged so it can be told apart from real tiles.
	/// </summary>
	private void InsertBlock(GameObject obj, bool isClone = false)
	{
		Block block = new Block();
		block.obj = obj;
		block.pj = obj.GetComponent<PlatformJoker>();
		block.sq = obj.transform.Find("Square").gameObject;
		block.ps = block.sq.transform.Find("PS").GetComponent<ParticleSystem>();
		block.ma = block.sq.GetComponent<MeshRenderer>().material;
		block.anim = block.sq.transform.Find("Perfect").GetComponent<Animator>();
		block.text = block.obj.transform.Find("Text").GetComponent<TextMesh>();
		if (isClone)
		{
			block.sq.tag = GAMETAG.BlockClone.ToString();
			UnityEngine.Object.DestroyObject(block.text.gameObject);
			UnityEngine.Object.DestroyObject(block.ps.gameObject);
			UnityEngine.Object.DestroyObject(block.anim.gameObject);
			this.cloneList.Add(block);
			return;
		}
		// The module structs are kept so Hit can change particle count and size.
		block.psMain = block.ps.main;
		block.psSize = block.ps.sizeOverLifetime;
		block.psEmi = block.ps.emission;
		this.blockList.Add(block);
	}

	/// <summary>
	/// Tile 0 keeps the position set by ResetBlock; tiles 1 to Block_Total - 1 are spawned in order
	/// with spawnCount 1 upward. Scales are reset first so ClearText copies the base scale.
	/// </summary>
	public void generate()
	{
		this.spawnCount = 0;
		this.blockList[0].sq.transform.localScale = this.blockScale;
		for (int i = 1; i < RemoteVariables.Block_Total; i++)
		{
			Block bl = this.blockList[i];
			bl.sq.transform.localScale = this.blockScale;
			this.spawn(bl);
		}
		for (int j = 0; j < this.cloneTotal; j++)
		{
			this.cloneList[j].sq.transform.localScale = this.blockScale;
		}
	}

	/// <summary>
	/// A replay resumes the music at savedMusicTime; a fresh game leaves the music to MoveBlock at
	/// the first landing.
	/// </summary>
	public void gameStart()
	{
		if (GameController.controller.replayCount > 0)
		{
			AnalysticHelper.Song(CoreData.instance.GetCurrentSong().name, FIRE_EVENT.Continue, -1, 0);
			this.PlayMusic(true);
			return;
		}
		AnalysticHelper.Song(CoreData.instance.GetCurrentSong().name, FIRE_EVENT.Start, -1, 0);
	}

	public void PlayMusic(bool isContinue = false)
	{
		if (isContinue)
		{
			SuperpoweredSDK.instance.SetPosition(this.savedMusicTime, false);
		}
		else
		{
			// A fresh start seeks past the song's start offset plus the latency setting.
			SuperpoweredSDK.instance.SetPosition(this.delayTime + RemoteVariables.FixLatency, false);
		}
		SuperpoweredSDK.instance.PlayMusic();
		if (!Configuration.instance.MusicIsOn())
		{
			SuperpoweredSDK.instance.SetVolume(0f);
			return;
		}
		SuperpoweredSDK.instance.SetVolume(1f);
	}

	/// <summary>
	/// Removes the latency added when seeking in PlayMusic.
	/// </summary>
	public float GetMusicTime()
	{
		return SuperpoweredSDK.instance.GetPosition() - RemoteVariables.FixLatency;
	}

	/// <summary>
	/// ResetBlock must run before generate, which needs currentBg for colours and blockList[0]'s
	/// scale for ClearText. For theme 4, sprites are paired from the first two children of the
	/// trees copy, which need equal child counts.
	/// </summary>
	public void gamePrepare()
	{
		this.bestScore = CoreData.GetBestScore(null);
		this.showedEndlessModeText = false;
		this.followCamera.transform.position = new Vector3(0f, 0f, -5f);
		this.ResetBlock();
		this.generate();
		if (this.trees != null)
		{
			if (this.cloneTrees != null)
			{
				UnityEngine.Object.DestroyObject(this.cloneTrees);
			}
			this.cloneTrees = UnityEngine.Object.Instantiate<GameObject>(this.trees);
			if (this.themeId == 4)
			{
				int childCount = this.cloneTrees.transform.GetChild(0).childCount;
				this.colorySprites = new List<SpriteRenderer>();
				for (int i = 0; i < childCount; i++)
				{
					this.colorySprites.Add(this.cloneTrees.transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>());
					this.colorySprites.Add(this.cloneTrees.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>());
				}
				foreach (SpriteRenderer spriteRenderer in this.colorySprites)
				{
					spriteRenderer.color = this.colorSub[this.currentBg];
				}
			}
		}
		if (this.coloryImage != null)
		{
			this.coloryImage.color = this.colorSub[this.currentBg];
		}
	}

	/// <summary>
	/// Sorting by z puts the nearest tile first. It takes the next tile's colour in case it was
	/// burned, is centred and stopped, and the ball is put on it with the camera 4 units behind.
	/// </summary>
	public void gameContinue()
	{
		foreach (Block block in this.blockList)
		{
			block.obj.SetActive(true);
		}
		this.blockList.Sort((Block x, Block y) => x.obj.transform.position.z.CompareTo(y.obj.transform.position.z));
		Block first = this.blockList[0];
		first.ma.color = this.blockList[1].ma.color;
		Ball.b.gameObject.SetActive(true);
		Vector3 position = first.obj.transform.position;
		foreach (Block clone in this.cloneList)
		{
			// Only the clones of the rows ahead come back: those in the first tile's row stay hidden,
			// because that tile is recentred under the ball, and those behind were passed or unused.
			if (clone.obj.transform.position.z > first.obj.transform.position.z)
			{
				clone.obj.SetActive(true);
			}
		}
		position.x = 0f;
		first.obj.transform.position = position;
		first.pj.Moving(false, false, false);
		position.y = GameController.controller.ballPosition.y;
		Ball.b.transform.position = position;
		Ball.b.ph.trailParticleSystem.transform.position = position;
		position = this.followCamera.transform.position;
		position.z = Ball.b.transform.position.z - 4f;
		position.x = 0f;
		this.followCamera.transform.position = position;
		Ball.b.ph.rb.useGravity = false;
	}

	public void gameOver()
	{
		foreach (Block block in this.blockList)
		{
			block.obj.SetActive(false);
		}
		foreach (Block clone in this.cloneList)
		{
			clone.obj.SetActive(false);
		}
		// The music fades out over 0.1 s once the tiles and ball are hidden.
		Ball.b.ph.rb.velocity = Vector3.zero;
		Ball.b.gameObject.SetActive(false);
		Ball.b.ph.enabled = false;
		SuperpoweredSDK.instance.SmoothStop(0.1f);
	}

	public void onGame()
	{
		// The cast truncates, so this fires when under one second of song remains; onTransition
		// blocks repeats until BackgroundTransition clears it.
		if (!this.onTransition && (int)(SuperpoweredSDK.instance.musicLength - SuperpoweredSDK.instance.GetPosition()) == 0)
		{
			this.onTransition = true;
			this.SwitchBackGround();
		}
	}

	public void offGame()
	{
	}

	private void ResetBlock()
	{
		foreach (Block block in this.blockList)
		{
			block.obj.SetActive(true);
		}
		this.blockList[0].pj.Moving(false, false, false);
		this.blockList[0].obj.transform.position = this.blockPosition;
		this.ClearText(this.blockList[0]);
		if (this.themeId == 0)
		{
			// Only theme 0 starts on a random background; clones are drawn 30% darker than tiles.
			this.currentBg = Random.Range(0, this.bgsIm.Length);
		}
		else
		{
			this.currentBg = 0;
		}
		if (this.bgCoroutine != null)
		{
			// A transition still running is stopped so it cannot recolour the new game.
			base.StopCoroutine(this.bgCoroutine);
			this.onTransition = false;
		}
		for (int i = 0; i < this.bgsIm.Length; i++)
		{
			this.bgsIm[i].transform.gameObject.SetActive(false);
		}
		this.bgsIm[this.currentBg].transform.gameObject.SetActive(true);
		// An image faded out by an earlier background change is shown in full again.
		this.bgsIm[this.currentBg].canvasRenderer.SetAlpha(1f);
		for (int j = 0; j < RemoteVariables.Block_Total; j++)
		{
			this.blockList[j].ma.color = this.colors[this.currentBg];
		}
		Color color = Color.Lerp(this.colors[this.currentBg], Color.black, 0.3f);
		for (int k = 0; k < this.cloneTotal; k++)
		{
			this.cloneList[k].ma.color = color;
		}
	}

	/// <summary>
	/// Keeps blockList[0] as the next tile ahead by moving the landed tile to the end; the music
	/// starts on the first landing.
	/// </summary>
	public void MoveBlock(int perfectCount)
	{
		Block bl = this.blockList[0];
		this.blockList.RemoveAt(0);
		this.blockList.Add(bl);
		base.StartCoroutine(this.Hit(bl, perfectCount));
		if (GameController.controller.score == 1)
		{
			this.PlayMusic(false);
		}
	}

	private IEnumerator Hit(Block bl, int perfectCount)
	{
		// Clones in the landed tile's row sink away with it.
		foreach (Block cloneBl in this.cloneList)
		{
			if (Mathf.Approximately(cloneBl.obj.transform.position.z, bl.obj.transform.position.z))
			{
				base.StartCoroutine(this.HideClone(cloneBl));
			}
		}
		if (GameController.controller.score > 0)
		{
			if (Ball.b.ph.endlessMode == 0)
			{
				this.burnedEffect.gameObject.SetActive(false);
				this.brustEffect.gameObject.SetActive(true);
				Vector3 position = this.brustEffect.transform.position;
				position.x = Ball.b.transform.position.x;
				position.z = Ball.b.transform.position.z;
				this.brustEffect.transform.position = position;
				this.brustEffect.Play();
			}
			else
			{
				this.burnedEffect.gameObject.SetActive(true);
				this.brustEffect.gameObject.SetActive(false);
				Vector3 position = this.burnedEffect.transform.position;
				position.x = Ball.b.transform.position.x;
				position.z = Ball.b.transform.position.z;
				this.burnedEffect.transform.position = position;
				this.burnedEffect.Play();
				// In endless mode the landed tile is also burned.
				base.StartCoroutine(this.BurnBlock(bl));
			}
		}
		bl.pj.SinkEffect();
		bl.ps.gameObject.SetActive(false);
		if (perfectCount > 0)
		{
			// With Block_PerfectTrigger 5 the threshold is 2, so perfectCount 4 gives 2 particles
			// and size multiplier 3.5.
			int threshold = RemoteVariables.Block_PerfectTrigger - 3;
			if (perfectCount > threshold)
			{
				bl.ps.gameObject.SetActive(true);
				bl.psMain.maxParticles = perfectCount - threshold;
				ParticleSystem.MinMaxCurve size = bl.psSize.size;
				if (bl.psMain.maxParticles == 1)
				{
					size.curveMultiplier = 3f;
				}
				else if (bl.psMain.maxParticles == 2)
				{
					size.curveMultiplier = 3.5f;
				}
				else
				{
					size.curveMultiplier = 4f;
				}
				bl.psSize.size = size;
				bl.ps.Play();
			}
			// Restarts the perfect animation on every tile where it is visible.
			foreach (Block block in this.blockList)
			{
				if (block.anim.gameObject.activeSelf)
				{
					block.anim.Play("FadeInOut", -1, 0f);
				}
			}
		}
		// The hit shadow grows only when no particles play.
		if (!bl.ps.isPlaying)
		{
			this.hitShadow.transform.SetParent(bl.sq.transform, false);
			iTween.ScaleTo(this.hitShadow, iTween.Hash(new object[]
			{
				"x",
				0.56f,
				"y",
				0.56f,
				"time",
				0.1f
			}));
		}
		yield return new WaitForSeconds(Ball.b.ph.GetJumpTime() * 1.5f);
		this.hitShadow.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
		// The tile respawns only while the ball is still above -1 in height.
		if (Ball.b.transform.position.y > -1f)
		{
			this.spawn(bl);
		}
		bl.ps.Stop();
		bl.ps.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Drops the clone at 30 units per second for 0.3 s, about 9 units, then hides it so spawn can
	/// reuse it.
	/// </summary>
	private IEnumerator HideClone(Block bl)
	{
		float t = 0f;
		float time = 0.3f;
		while (t < time)
		{
			t += Time.deltaTime;
			bl.obj.transform.position += Vector3.down * Time.deltaTime * 30f;
			yield return null;
		}
		bl.obj.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Fades the tile 90% toward burnedColor within the shorter of 0.4 s and the respawn delay.
	/// burnPosition lets BackgroundTransition skip tiles at or behind it in endless mode.
	/// </summary>
	private IEnumerator BurnBlock(Block bl)
	{
		float t = 0f;
		float time = 0.4f;
		float spawnTime = Ball.b.ph.GetJumpTime() * 1.5f;
		if (time > spawnTime)
		{
			time = spawnTime;
		}
		Color from = bl.ma.color;
		Color to = Color.Lerp(from, this.burnedColor, 0.9f);
		this.burnPosition = bl.obj.transform.position.z;
		while (t < time)
		{
			t += Time.deltaTime;
			for (int i = 0; i < RemoteVariables.Block_Total; i++)
			{
				bl.ma.color = Color.Lerp(from, to, t / time);
			}
			yield return null;
		}
		yield break;
	}

	public void ChangeBlockSize(int perfectCount)
	{
		base.StartCoroutine(this.UpdateBlockSize(perfectCount));
	}

	/// <summary>
	/// The step uses the first frame's deltaTime and repeats each frame until Block_DeltaSize is
	/// used up; at 0.02 s frames, 0.2 gives 0.02 per frame over 10 frames. The z/x ratio is kept,
	/// text-wide tiles are skipped, and nothing changes if the size would leave the min and max
	/// limits.
	/// </summary>
	private IEnumerator UpdateBlockSize(int perfectCount)
	{
		float delta = RemoteVariables.Block_DeltaSize * Time.deltaTime / 0.2f;
		Vector3 increaseDelta = new Vector3(1f, 0f, this.blockList[0].sq.transform.localScale.z / this.blockList[0].sq.transform.localScale.x) * delta;
		float increaseAmount = RemoteVariables.Block_DeltaSize;
		if ((perfectCount < 0 && this.blockList[0].sq.transform.localScale.x - RemoteVariables.Block_DeltaSize > RemoteVariables.Block_MinSize) || (perfectCount > 0 && this.blockList[0].sq.transform.localScale.x + RemoteVariables.Block_DeltaSize < RemoteVariables.Block_MaxSize))
		{
			while (increaseAmount > 0f)
			{
				increaseAmount -= delta;
				foreach (Block block in this.blockList)
				{
					if (block.sq.transform.localScale.x < this.scaleTextSize.x)
					{
						if (perfectCount > 0)
						{
							block.sq.transform.localScale += increaseDelta;
						}
						else
						{
							block.sq.transform.localScale -= increaseDelta;
						}
					}
				}
				foreach (Block clone in this.cloneList)
				{
					if (perfectCount > 0)
					{
						clone.sq.transform.localScale += increaseDelta;
					}
					else
					{
						clone.sq.transform.localScale -= increaseDelta;
					}
				}
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Crossfades from the first active image to the next, wrapping to 0.
	/// </summary>
	public void SwitchBackGround()
	{
		for (int i = 0; i < this.bgsIm.Length; i++)
		{
			if (this.bgsIm[i].transform.gameObject.activeSelf)
			{
				int next = i + 1;
				if (next == this.bgsIm.Length)
				{
					next = 0;
				}
				this.bgCoroutine = base.StartCoroutine(this.BackgroundTransition(i, next));
				return;
			}
		}
	}

	/// <summary>
	/// currentBg changes at once, so tiles spawned in endless mode take the new colour. Color.Lerp
	/// clamps its factor, so tile colours finish after one second while the images fade over four.
	/// </summary>
	private IEnumerator BackgroundTransition(int current, int next)
	{
		this.bgsIm[next].transform.gameObject.SetActive(true);
		float time = 4f;
		this.currentBg = next;
		this.bgsIm[current].CrossFadeAlpha(0f, time, false);
		this.bgsIm[next].canvasRenderer.SetAlpha(0f);
		this.bgsIm[next].CrossFadeAlpha(1f, time, false);
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			Color color = Color.Lerp(this.colors[current], this.colors[next], t);
			for (int i = 0; i < RemoteVariables.Block_Total; i++)
			{
				if (Ball.b.ph.endlessMode == 0 || this.blockList[i].obj.transform.position.z > this.burnPosition)
				{
					this.blockList[i].ma.color = color;
				}
			}
			Color cloneColor = Color.Lerp(color, Color.black, 0.3f);
			for (int j = 0; j < this.cloneTotal; j++)
			{
				this.cloneList[j].ma.color = cloneColor;
			}
			if (this.colorSub != null && this.colorSub.Length != 0)
			{
				color = Color.Lerp(this.colorSub[current], this.colorSub[next], t);
				if (this.coloryImage != null)
				{
					this.coloryImage.color = color;
				}
				if (this.colorySprites.Count > 0)
				{
					foreach (SpriteRenderer spriteRenderer in this.colorySprites)
					{
						spriteRenderer.color = color;
					}
				}
			}
			yield return null;
		}
		this.bgsIm[current].transform.gameObject.SetActive(false);
		this.onTransition = false;
		yield break;
	}

	/// <summary>
	/// Overwritten in Awake from Block_Total.
	/// </summary>
	public int cloneTotal = 3;

	public GameObject block;

	public GameObject trees;

	public GameObject diamond;

	public GameObject followCamera;

	public GameObject hitShadow;

	public ParticleSystem brustEffect;

	public ParticleSystem burnedEffect;

	public Color burnedColor;

	public static Spawner s;

	/// <summary>
	/// Beats per minute, from the song.
	/// </summary>
	public float bmp;

	/// <summary>
	/// Seconds per beat.
	/// </summary>
	public float time;

	public float delayTime;

	/// <summary>
	/// Spawns since generate began; drives lanes, modes and text tiles.
	/// </summary>
	public int spawnCount;

	/// <summary>
	/// Only x is recomputed in Awake.
	/// </summary>
	private Vector3 scaleTextSize = new Vector3(16f, 0.6f, 4f);

	/// <summary>
	/// Ordered so the first tile is the one ahead of the ball.
	/// </summary>
	private List<Block> blockList;

	private List<Block> cloneList;

	private int changePoint;

	private float[] xPositions;

	private float[] xClonePositions;

	/// <summary>
	/// Last spawned x, read to decide mirroring.
	/// </summary>
	public float prevPosX;

	public float fullTime;

	private Vector3 blockPosition;

	private Vector3 blockScale;

	public GameObject cloneTrees;

	private List<SpriteRenderer> colorySprites = new List<SpriteRenderer>();

	/// <summary>
	/// Seek position read by PlayMusic when continuing.
	/// </summary>
	public float savedMusicTime;

	public Image[] bgsIm;

	/// <summary>
	/// Tile colour per background index, also read in pairs into colorMap.
	/// </summary>
	public Color[] colors;

	public List<Color[]> colorMap;

	private bool onTransition;

	public int themeId;

	private int currentBg;

	/// <summary>
	/// z of the last burned tile.
	/// </summary>
	private float burnPosition;

	private Item song;

	private bool showedEndlessModeText;

	private int bestScore;

	/// <summary>
	/// Secondary colour per background, for the tree sprites and the colory image.
	/// </summary>
	public Color[] colorSub;

	public Image coloryImage;

	private Coroutine bgCoroutine;
}
