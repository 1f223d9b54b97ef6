/// <summary>
/// Receives the game events that GameController relays to its subscribers.
/// </summary>
public interface GameSubscriber
{
    void gamePrepare();
    void gameStart();
    void gameContinue();
    void gameOver();
    void onGame();
    void offGame();
}
