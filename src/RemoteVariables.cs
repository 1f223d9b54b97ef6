/// <summary>
/// Tuning values read by the game, with the song server's addresses. The defaults let a played song
/// hop tile to tile on the beat.
/// </summary>
public static class RemoteVariables
{
    public static bool loaded = true;

    // The song server: the config file, and the folder of the song files.
    public static string ConfigPath = "https://songs.invalid/songconfig.csv";
    public static string DataPath = "https://songs.invalid/";

    // Tiles: pool size, distance between tiles, widest lane, sizes and streak triggers.
    public static int Block_Total = 10;
    public static float Block_Span = 4f;
    public static float Block_MaxDistance = 4.5f;
    public static float Block_PerfectSize = 0.25f;
    public static int Block_PerfectTrigger = 5;
    public static int Block_BadTrigger = 3;
    public static float Block_DeltaSize = 0.2f;
    public static float Block_MaxSize = 2f;
    public static float Block_MinSize = 0.8f;
    public static float Block_MovingTime = 1f;
    public static float Block_Sag = -0.3f;
    public static int Block_EndlessMovingOnly = 0;

    // Ball and speed.
    public static float JumpHeight = 1.5f;
    public static int UpSpeedScore = 20;
    public static float UpSpeedMax = 1.5f;
    public static float FixLatency = 0f;
    public static float FingerSpeed = 10f;
    public static float FingerSensitivity = 3f;
    public static float CammeraFollowSpeed = 0.1f;
    public static float Change_GamePlay = 20f;

    // Rewards and prices.
    public static int BallPrice = 100;
    public static int ThemePrice = 200;
    public static int StarBonus = 5;
    public static int MaxContinue = 1;
    public static int DiamondsRate = 10;
    public static int DefaultTheme = 0;
}
