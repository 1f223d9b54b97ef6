/*
 * Handles the ball's trigger contacts during play: landing on a block, or smashing a block clone.
 * A landing only counts when Physics2.Jump returns true. The ball is then snapped onto the block's
 * z, the landing is graded as perfect or not by its x offset, and a signed streak is kept in
 * perfectCount. It then adds to the score, may raise speed, and has Spawner move the next block.
 * When the streak crosses remote thresholds, block size is changed. A clone hit plays a tinted
 * burst and hides the clone. Reset clears the streak.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public Physics2 ph;
    public MeshRenderer mr;
    /// <summary>
    /// Static handle set in Awake, so the last Ball to wake is the one other code reaches.
    /// </summary>
    public static Ball b;
    /// <summary>
    /// Signed streak: positive values count consecutive perfect landings, negative values count
    /// consecutive misses, and zero is neutral.
    /// </summary>
    int perfectCount = 0;
    public ParticleSystem brokenEffect;
	void Awake()
	{
		// Material comes from Util on wake, so a ball change only shows on the next scene load or
		// instantiation.
		b = this;
        mr.material = Util.GetBallMaterial();
	}

    void OnTriggerEnter(Collider col)
    {
        if (GameController.controller.game)
            if (col.CompareTag(GAMETAG.Block.ToString()))
            {
                if (ph.Jump())
                {
                    //Calculando perfeito
                    transform.position = new Vector3(transform.position.x, 0.2f, col.gameObject.transform.position.z);
                    bool isPerfect = false;
                    // A landing is perfect when the horizontal offset from the block centre is
                    // within Block_PerfectSize; for example, with a size of 0.3, an offset of 0.2
                    // is perfect and 0.4 is not.
                    if (Mathf.Abs(b.transform.position.x - col.transform.position.x) <= RemoteVariables.Block_PerfectSize)
                        isPerfect = true;
                    // A miss after perfects restarts the streak at -1, and a miss from zero or
                    // after misses decrements it. A perfect does the mirror: after misses it
                    // restarts at 1, otherwise it increments. For example, +3 followed by a miss
                    // gives -1, and -2 followed by a perfect gives 1.
                    if (!isPerfect)
                        if (perfectCount <= 0)
                            perfectCount--;
                        else
                            perfectCount = -1;
                    else
                        if (perfectCount >= 0)
                        perfectCount++;
                    else
                        perfectCount = 1;
                    // Score rises on every counted landing, perfect or not.
                    GameController.controller.score++;
					TopBar.instance.UpdateScore(GameController.controller.score);
					//Aumenta velocidade

					if (Spawner.s.spawnCount == RemoteVariables.UpSpeedScore)
                        ph.UpSpeed();

                    //move pro proximo bloco
                    Spawner.s.MoveBlock(perfectCount);
                    //aumenta em tamanho
                    if (perfectCount >= RemoteVariables.Block_PerfectTrigger)
                    {
                        // Uses >=, so once the perfect streak reaches the trigger every further
                        // perfect landing changes block size again, passing the current positive
                        // count.
                        Spawner.s.ChangeBlockSize(perfectCount);
                        SoundManager.instance.PlayImpactExtend();
                    }
                    //som do checkiduinho
                    if(col.transform.localScale.x > 10)
                        SoundManager.instance.PlayCheckPoint();
                    //diminui tamanho do bloco
                    if (perfectCount * -1 == RemoteVariables.Block_BadTrigger)
                    {
                        // The miss streak must equal the trigger exactly; resetting to zero
                        // afterwards means the next miss starts a fresh streak at -1.
                        Spawner.s.ChangeBlockSize(perfectCount);
                        perfectCount = 0;
                    }
                }
            } else
                if (col.CompareTag(GAMETAG.BlockClone.ToString()))
                {
                    // A clone contact needs no jump check and does not touch the score or streak.
                    SoundManager.instance.PlayDiamond();
                    brokenEffect.transform.position = transform.position;
                    var main = brokenEffect.main;
                    // Burst colour is the clone's material colour blended 60% toward white.
                    main.startColor = Color.Lerp(col.GetComponent<MeshRenderer>().material.color, Color.white, 0.6f);
                    brokenEffect.gameObject.SetActive(true);
                    brokenEffect.Play();
                    // The clone's parent is deactivated, not destroyed, so it can be reused.
                    col.transform.parent.gameObject.SetActive(false);
                }
    }

    public void Reset()
    {
        // Only the streak is cleared; position and score are left to other code.
        perfectCount = 0;
    }
}
