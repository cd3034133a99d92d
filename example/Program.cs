/*
 * Sets where save data goes, builds the scene with SceneBuilder.Build, then reads console lines
 * one at a time, splits each into words and hands them to Execute until the quit command, the end
 * of input or Host.QuitRequested. Execute picks a command from the verb and the word count. Find,
 * Tap and Call turn names into live objects and invoke them, and Show, Dump and Describe print
 * state. Any exception a command throws is printed as one "error:" line and the loop goes on to
 * the next line. The only state shared between calls is the quit flag and what Host holds.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The console: builds the scene, then runs one typed command a line until quit,
/// the end of the input or the game quitting. Debug.Log lines print as they come.
/// </summary>
public static class Program
{
    /// <summary>
    /// One simulated frame at 30 frames a second; "run" turns seconds into a count of these frames.
    /// </summary>
    const float FrameSeconds = 1f / 30f;
    const string Help = "commands: run SECONDS | tap NAME [X Y] | call NAME COMPONENT.METHOD [ARGS] | key escape | pause | resume | show | inspect NAME | quit";

    /// <summary>
    /// Set only by the "quit" command; Main checks it before reading each line.
    /// </summary>
    static bool quit;

    public static void Main(string[] args)
    {
        string save = "save";
        // Stops one short of the end so that a "--data" with no value after it is ignored; ++i
        // skips over the value once it is taken.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
                save = args[++i];
        }
        // A relative folder such as the default "save" resolves against the current directory.
        Host.DataPath = Path.GetFullPath(save);
        SceneBuilder.Build();

        string line;
        // The quit checks come before ReadLine, so no further line is read once quitting is asked
        // for; a null line (end of input) ends the loop.
        while (!quit && !Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // With piped input nothing is echoed by the terminal, so the command is printed to
            // keep the transcript readable.
            if (Console.IsInputRedirected)
                Console.WriteLine("> " + line);
            try
            {
                Execute(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps whatever the called method throws in a
                // TargetInvocationException, so the inner exception's message is the useful one.
                Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
            }
        }
    }

    public static void Execute(string[] words)
    {
        if (words.Length == 0)
            return;
        // The key holds the word count, so a wrong number of arguments matches no case and prints
        // Help: "run" alone becomes "run/1". "call" takes any number of words and is handled under
        // default.
        switch (words[0] + "/" + words.Length)
        {
            case "run/2":
                // Parsed with the invariant culture, so "." is the decimal mark: "run 1.5" gives
                // 1.5 / (1/30) = 45 frames. Text that is not a number throws, and Main reports it.
                int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameSeconds);
                for (int i = 0; i < frames && !Host.QuitRequested; i++)
                    Host.Frame(FrameSeconds);
                break;
            case "tap/2":
            case "tap/4":
                Tap(Find(words[1], false), words);
                break;
            case "key/2":
                // Case-insensitive, so "key escape" gives KeyCode.Escape.
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "pause/1":
                Host.Pause(true);
                break;
            case "resume/1":
                Host.Pause(false);
                break;
            case "show/1":
                Show();
                break;
            case "inspect/2":
                // Inactive objects are allowed here. Each component's public fields are listed
                // with one level of nesting.
                foreach (Component c in Find(words[1], true).GetComponents<Component>())
                    Dump(c.GetType().Name, c, true);
                break;
            case "quit/1":
                quit = true;
                break;
            default:
                if (words[0] == "call" && words.Length >= 3)
                    Call(Find(words[1], true), words);
                else
                    Console.WriteLine(Help);
                break;
        }
    }

    // A live object by name, active ones first: the exact name (or a copy of that prefab), else the
    // first whose name goes on with "_" (Monster_15 finds Monster_15_12006).
    public static GameObject Find(string name, bool includeInactive)
    {
        // Ranks: exact name or "(Clone)" copy 0, prefix match 2, no match 4; an inactive object
        // adds 1 when allowed, else 4. A rank of 4 or more can never win against the starting
        // value.
        GameObject best = null;
        int bestRank = 4;
        foreach (GameObject go in Host.AllObjects)
        {
            // For "Monster_15", an active "Monster_15_12006" ranks 2, but an inactive "Monster_15"
            // ranks 1 when inactive objects are allowed, so it wins.
            int rank = go.name == name || go.name == name + "(Clone)" ? 0 : go.name.StartsWith(name + "_") ? 2 : 4;
            rank += go.activeInHierarchy ? 0 : includeInactive ? 1 : 4;
            // Strict "<" keeps the first object found among equal ranks.
            if (rank < bestRank)
            {
                best = go;
                bestRank = rank;
            }
        }
        if (best == null)
            throw new ArgumentException("no " + (includeInactive ? "" : "active ") + "object named " + name);
        return best;
    }

    // The tap goes to the object the touch would hit: the nearest one up its parents with a collider
    // (a tile's tap reaches the WorldMap).
    static void Tap(GameObject go, string[] words)
    {
        // Without X and Y, the object's own position is used as the touch point.
        Vector3 at = words.Length == 4 ? new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0) : go.transform.position;
        GameObject target = go;
        // Climbs to the nearest ancestor with a Collider2D. If none is found up to the root, the
        // object that was named is tapped.
        while (target.GetComponent<Collider2D>() == null && target.transform.parent != null)
            target = target.transform.parent.gameObject;
        Host.Tap(target.GetComponent<Collider2D>() != null ? target : go, at);
    }

    // What a button wired to COMPONENT.METHOD does (or to GameObject.SetActive, which shows a
    // hidden object), with the arguments converted to its parameters.
    static void Call(GameObject go, string[] words)
    {
        // With no dot, dot is -1, so typeName is empty and no component matches; the whole word
        // becomes the method name.
        int dot = words[2].LastIndexOf('.');
        string typeName = words[2].Substring(0, Math.Max(dot, 0));
        string methodName = words[2].Substring(dot + 1);
        // The GameObject itself is added to the candidates, so "GameObject.SetActive true" can be
        // called.
        foreach (object c in go.GetComponents<Component>().Append<object>(go))
        {
            if (c.GetType().Name != typeName)
                continue;
            // Public and non-public instance methods are searched. The first one that matches on
            // name and argument count is invoked.
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != methodName || ps.Length != words.Length - 3)
                    continue;
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    Type pt = ps[i].ParameterType;
                    // Convert.ChangeType turns "true" into a bool and "3" into an int; enum values
                    // are parsed ignoring case.
                    args[i] = pt.IsEnum ? Enum.Parse(pt, words[i + 3], true) : Convert.ChangeType(words[i + 3], pt, CultureInfo.InvariantCulture);
                }
                object result = m.Invoke(c, args);
                if (m.ReturnType != typeof(void))
                    Console.WriteLine(Describe(result));
                return;
            }
            // Only the first component whose type name matches is searched; other components with
            // the same type name are not tried.
            throw new ArgumentException(typeName + " has no method " + methodName + " with " + (words.Length - 3) + " arguments");
        }
        throw new ArgumentException(go.name + " has no component " + typeName);
    }

    // The state, the open screens, and every active Text that shows something.
    static void Show()
    {
        GameController game = Singleton<GameController>.Instance;
        PlayerData data = Singleton<Player>.Instance._playerData;
        Console.WriteLine("state " + game.CurrentGameState + ", control " + game.CurrentControlState + ", energy " + data.Energy + ", diamonds " + data.GameCoin);
        foreach (GameObject go in Host.AllObjects)
        {
            // activeInHierarchy also skips the children of hidden screens.
            if (!go.activeInHierarchy)
                continue;
            foreach (BasicUIController ui in go.GetComponents<BasicUIController>())
                Console.WriteLine("screen " + ui._UITAG + " (" + ui.GetType().Name + ")");
            foreach (Text text in go.GetComponents<Text>())
            {
                if (!string.IsNullOrEmpty(text.text))
                    Console.WriteLine("text " + (go.transform.parent != null ? go.transform.parent.name + "/" : "") + go.name + ": " + text.text.Replace("\n", " / "));
            }
        }
    }

    // Public fields (and, one level down, those of plain game objects) one per line.
    static void Dump(string prefix, object owner, bool expand)
    {
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = f.GetValue(owner);
            Console.WriteLine(prefix + "." + f.Name + " = " + Describe(value));
            // Goes one level deeper only for class instances from the game's own assembly that are
            // neither Unity objects nor enumerables. The nested call passes expand false, so
            // recursion stops there.
            if (expand && value != null && !(value is UnityEngine.Object) && !(value is IEnumerable) && value.GetType().IsClass && value.GetType().Assembly == typeof(Player).Assembly)
                Dump(prefix + "." + f.Name, value, false);
        }
    }

    static string Describe(object value)
    {
        if (value is UnityEngine.Object o)
            return o == null ? "null (destroyed)" : o.name + " (" + o.GetType().Name + ")";
        if (value is string s)
            return "\"" + s.Replace("\n", " / ") + "\"";
        if (value is ICollection list)
        {
            string items = "";
            foreach (object item in list)
                items += (items.Length > 0 ? ", " : "") + Describe(item);
            // The count is always shown; the joined items are cut at 200 characters. Nested
            // collections are described recursively.
            return "[" + list.Count + "] " + (items.Length > 200 ? items.Substring(0, 200) + "..." : items);
        }
        return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
