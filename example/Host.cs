/*
 * Drives the game from text commands. Boot puts every static back to its first-boot value, points
 * the data and remote paths at the options, builds the cross-scene objects, steps frames until the
 * song list is ready, then loads Home. Run reads one command per line and hands it to frame
 * stepping, reflective calls on active scripts, button clicks, simulated touches, pause, quit or a
 * text dump of the screen. Press and Screen use one naming scheme, "Type#n", for scripts. The
 * paused flag, set by Pause and cleared by Resume, makes Wait step no frames in between.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Facebook.Unity;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: makes a fresh world, creates the objects that live across scenes, opens
/// "Home", runs the frames and hands the player's commands to the scripts.
/// </summary>
public static class Host
{
    /// <summary>
    /// A null server, facebook or firebase entry makes Boot skip that setup step; data defaults to
    /// a folder under the system temp path.
    /// </summary>
    public class Options
    {
        public string data = Path.Combine(Path.GetTempPath(), "tilehop-data");
        public string server, facebook, firebase;
    }

    /// <summary>
    /// While true, Wait returns at once, so no frames run between Pause and Resume.
    /// </summary>
    static bool paused;

    public static void Boot(Options options)
    {
        // This runs first, so a second Boot in the same process starts from first-boot statics
        // before any path or scene is set up again.
        ResetStatics(typeof(Engine).Assembly, typeof(CoreData).Assembly);
        paused = false;
        Application.persistentDataPath = options.data;
        Directory.CreateDirectory(options.data);
        if (options.server != null)
        {
            // TrimEnd makes "srv/" and "srv" give the same result: "srv/songconfig.csv" for the
            // config and "srv/" for the data.
            RemoteVariables.ConfigPath = options.server.TrimEnd('/') + "/songconfig.csv";
            RemoteVariables.DataPath = options.server.TrimEnd('/') + "/";
        }
        if (options.facebook != null) FB.LoadAccount(options.facebook);
        if (options.firebase != null) FirebaseDatabase.DefaultInstance.Load(options.firebase);
        // Scenes and prefabs are registered before the persistent objects are built and before
        // "Home" is requested by name.
        Scenes.Register();
        Engine.Build(Scenes.Persistent);
        // The splash screen: Home opens once the song list is there.
        for (int i = 0; i < 60 * 30 && !RemoteFilesData.instance.IsReady(); i++) Engine.Step();
        // Home is requested whether the loop above ended on readiness or on its cap of 1800 steps.
        SceneManager.LoadSceneAsync("Home");
        // 0.5 seconds at 60 steps a second is 30 steps, which gives the scene load frames to run.
        Wait(0.5f);
    }

    /// <summary>
    /// Filled on the first ResetStatics and reused afterwards. It holds the first-boot references
    /// themselves, not copies of their contents.
    /// </summary>
    static Dictionary<FieldInfo, object> startValues;

    /// <summary>A fresh world: every static of the game and of the stand-ins back to its value at
    /// the first boot; collections are emptied.</summary>
    static void ResetStatics(params Assembly[] assemblies)
    {
        // Captured only once because of ??=. Enums and open generic types are left out,
        // DeclaredOnly keeps inherited statics from being listed twice, and constants are skipped
        // because they can't be set.
        startValues ??= assemblies.SelectMany(a => a.GetTypes())
            .Where(t => !t.IsEnum && !t.IsGenericTypeDefinition && !t.Name.StartsWith("<PrivateImplementationDetails>"))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral)
            .ToDictionary(f => f, f => f.GetValue(null));
        foreach (var (field, value) in startValues)
        {
            // A non-string value with a public parameterless Clear, such as a List or Dictionary,
            // is emptied in place. Readonly collections, which can't be reassigned, still end up
            // empty. Any other object is put back as the same reference, with whatever inner state
            // it has gained.
            if (!(value is string)) value?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
            if (!field.IsInitOnly) field.SetValue(null, value);
        }
    }

    /// <summary>
    /// Runs 60 steps per second of game time, rounded: 0.5 gives 30 steps, 0.005 rounds to 0 and
    /// steps nothing, and a negative value steps nothing.
    /// </summary>
    public static void Wait(float seconds)
    {
        if (paused) return;
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Step();
    }

    /// <summary>The n-th active component of that type, in the order that Screen numbers them.</summary>
    public static Component Find(string type, int n = 0) =>
        Engine.FindAll<Component>().Where(c => c.GetType().Name == type).ElementAtOrDefault(n);

    /// <summary>No button is wired to these: the store's callbacks, which only a paid purchase calls,
    /// and the no-ads and diamond setters, which the game's own code calls.</summary>
    static readonly string[] notButtons = { "Shop.CompletedPurchase", "AdsPurchase.CompletedPurchase", "Configuration.AddNoAds",
        "CoreData.SetDiamonds", "CoreData.IncreaseDiamonds", "TopBar.UpdateDiamond" };

    /// <summary>What a scene button wired to the method does: "Type[#n].Method".</summary>
    public static void Press(string spec, params string[] args)
    {
        // The method name is whatever follows the last dot: "Shop#1.Buy" gives type "Shop#1" and
        // method "Buy". A spec with no dot makes Substring throw an ArgumentOutOfRangeException,
        // which Run reports as an ArgumentException.
        int dot = spec.LastIndexOf('.');
        string type = spec.Substring(0, dot), method = spec.Substring(dot + 1);
        int n = 0;
        // "SongItem#2" gives n = 2 and type "SongItem". A non-numeric suffix throws a
        // FormatException, which Run catches.
        if (type.Contains('#')) { n = int.Parse(type.Substring(type.IndexOf('#') + 1)); type = type.Substring(0, type.IndexOf('#')); }
        // The check uses the type with its index stripped, so "Shop#1.CompletedPurchase" is
        // refused as well.
        if (notButtons.Contains(type + "." + method)) throw new ArgumentException(spec + " is not a button");
        // n counts only active components whose type name matches exactly; an index past the end
        // gives null and this throws.
        var target = Find(type, n) ?? throw new ArgumentException("no active " + type + "#" + n);
        // An overload qualifies if it takes at least as many parameters as given arguments and
        // every parameter beyond them is optional; the one with the fewest parameters wins.
        // Example: with one argument, M(int) beats M(int, bool b = false).
        var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.Name == method && x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(x => x.GetParameters().Length).FirstOrDefault() ?? throw new ArgumentException("no method " + spec);
        // Given arguments are converted to the parameter types; the missing trailing ones take
        // their declared defaults.
        var values = m.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        // An exception thrown inside the called method is recorded in Engine.errors and printed,
        // and the command loop keeps going. A failed conversion happens before Invoke and reaches
        // Run's handler instead.
        try { m.Invoke(target, values); }
        catch (TargetInvocationException e) { Engine.errors.Add(e.InnerException); Console.Error.WriteLine("error: " + e.InnerException); }
    }

    /// <summary>
    /// Enums parse by member name or number; other types use the invariant culture, so "1.5" reads
    /// as one and a half on any machine.
    /// </summary>
    static object Convert(string value, Type type) =>
        type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    /// <summary>Clicks the Button of the active object with that name (its listeners run).</summary>
    public static void Click(string name)
    {
        // When several active buttons share the name, the first that Engine.FindAll returns is
        // used. Invoking onClick runs its listeners directly.
        var button = Engine.FindAll<Button>().FirstOrDefault(b => b.gameObject.name == name) ?? throw new ArgumentException("no active button " + name);
        button.onClick.Invoke();
    }

    /// <summary>
    /// The touch is always at half the screen height, so commands give only x.
    /// </summary>
    public static void Touch(float x) => Input.Press(x, UnityEngine.Screen.height / 2);
    public static void Drag(float x) => Input.Move(x, UnityEngine.Screen.height / 2);
    public static void Release() => Input.Release();

    /// <summary>
    /// Scripts hear the pause before frames stop; on Resume frames are allowed again before they
    /// hear it.
    /// </summary>
    public static void Pause()
    {
        Engine.SendToAll("OnApplicationPause", true);
        paused = true;
    }

    public static void Resume()
    {
        paused = false;
        Engine.SendToAll("OnApplicationPause", false);
    }

    /// <summary>
    /// Only notifies the scripts; it doesn't stop frames or the input loop.
    /// </summary>
    public static void Quit() => Engine.SendToAll("OnApplicationQuit");

    /// <summary>The texts on screen, each with the script it belongs to as "Type#n"; in a game
    /// scene also the ball and the tiles ahead of it.</summary>
    public static string Screen()
    {
        var text = new StringBuilder("scene: " + Engine.sceneName + "\n");
        // Only the game's own scripts count as owners. LocalizedText is left out, so a text is
        // labelled with the screen script above it rather than its localizer.
        var scripts = Engine.FindAll<MonoBehaviour>().Where(m => m.GetType().Assembly == typeof(CoreData).Assembly && !(m is LocalizedText)).ToList();
        // Walks from the text up through its parents; the first object carrying a script wins. The
        // n in "[Type#n]" is the owner's position among active scripts with the same type name.
        string Owner(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var owner = scripts.FirstOrDefault(s => s.gameObject == t.gameObject);
                if (owner != null)
                {
                    string name = owner.GetType().Name;
                    return "[" + name + "#" + scripts.Where(s => s.GetType().Name == name).ToList().IndexOf(owner) + "] ";
                }
            }
            return "";
        }
        // Texts are listed only if non-empty and within 7 units of x = 0. The Home tabs parked at
        // x = 8 therefore stay out of the dump.
        foreach (var t in Engine.FindAll<Text>())
            if (t.text != "" && Math.Abs(t.transform.position.x) < 7)
                text.Append("  " + Owner(t.transform) + Engine.PathOf(t.transform) + ": " + t.text.Replace("\n", " ") + "\n");
        if (Ball.b != null && Ball.b.gameObject.activeInHierarchy)
        {
            var b = Ball.b.transform.position;
            text.Append(string.Format(CultureInfo.InvariantCulture, "  ball: x={0:0.00} y={1:0.00} z={2:0.00}\n", b.x, b.y, b.z));
            // Takes colliders tagged Block or BlockClone from one unit behind the ball onward,
            // sorted by z, at most six. The reported width is the world x scale, for example 1.2
            // for a Square whose parents are unscaled.
            var tiles = Engine.FindAll<BoxCollider>()
                .Where(c => (c.CompareTag("Block") || c.CompareTag("BlockClone")) && c.transform.position.z >= b.z - 1)
                .OrderBy(c => c.transform.position.z).Take(6);
            foreach (var c in tiles)
                text.Append(string.Format(CultureInfo.InvariantCulture, "  {0}: x={1:0.00} z={2:0.00} width={3:0.00}\n",
                    c.CompareTag("Block") ? "tile" : "clone tile", c.transform.position.x, c.transform.position.z, c.transform.lossyScale.x));
        }
        return text.ToString();
    }

    /// <summary>Reads one command a line until "quit" or the end of the input.</summary>
    public static void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            // Splitting drops repeated spaces, so "wait   1" still reads as two words.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                switch (words[0])
                {
                    // A command missing its argument, such as a bare "wait", throws
                    // IndexOutOfRangeException, which the handler below prints.
                    case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "press": Press(words[1], words.Skip(2).ToArray()); break;
                    case "click": Click(words[1]); break;
                    case "touch": Touch(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "drag": Drag(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "release": Release(); break;
                    case "screen": Console.Write(Screen()); break;
                    case "pause": Pause(); break;
                    case "resume": Resume(); break;
                    // Returns straight away, so OnApplicationQuit is sent once for "quit". Running
                    // out of input sends it once at the end instead.
                    case "quit": Quit(); return;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                // Errors from a bad command are printed with a "?" prefix and the loop reads the
                // next line; other exception types are not caught here.
                Console.WriteLine("? " + e.Message);
            }
        }
        Quit();
    }
}
