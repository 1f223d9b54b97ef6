/// <summary>
/// A song of the song config: its file, name, type name, price in diamonds, beats per minute and
/// the time of its first beat in seconds.
/// </summary>
public class Item
{
    public string path;
    public string name;
    public string type;
    public int diamonds;
    public float bmp;
    public float startTime;
}
