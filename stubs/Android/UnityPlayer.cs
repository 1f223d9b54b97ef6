// Stand-in for Unity's Android activity class (com.unity3d.player.UnityPlayer), reached through
// AndroidJavaClass: it only hands out the current activity.
namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static object currentActivity = new object();
    }
}
