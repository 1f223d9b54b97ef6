/*
 * Ends the run when anything enters this trigger during play: it plays the death sound and stops
 * the game. It registers as a GameController subscriber in Start, but all of its subscriber
 * callbacks are empty.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour, GameSubscriber
{
    public void gameOver()
    {
    }

    public void gamePrepare()
    {
    }

    public void gameStart()
    {
    }

	public void gameContinue() {
        
	}

    public void offGame()
    {
    }

    public void onGame()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        // GameController.controller must already exist when Start runs.
        GameController.controller.addSubcriber(this);
    }

    void OnTriggerEnter(Collider other)
    {
        if (GameController.controller.game)
        {
            SoundManager.instance.PlayDie();
            GameController.controller.GameStop();
        }
    }
}
