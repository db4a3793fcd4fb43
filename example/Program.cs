/*
 * Runs the game from commands on stdin. Main picks the data folder and calls Start, which resets
 * the host and registers every [Scene] and [Bundles] method in this assembly. Each command line
 * then goes to Run, which dispatches on its first word and names objects through Find, which falls
 * back to inactive objects. The call command uses Call, which converts each word with Convert and
 * turns delegate parameters into printing callbacks built by Callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host program: sets the data path, registers the scenes and asset bundles that a Unity build would
    /// hold, then reads commands on stdin and runs the engine loop. Lines the game sends the host print as
    /// `native: ...`; Debug.Log lines print as they come.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The folder is taken only when --data is the first argument and a path follows it;
            // otherwise a fixed folder under the temp path is used.
            string data = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(Path.GetTempPath(), "jalnetro-example");
            Start(data);
            Console.WriteLine("ready; data in " + data);
            string line;
            // Reads until end of input or quit, so Host.Quit runs in both cases; a command that
            // throws only prints its message.
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                try { Run(line); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
            Host.Quit();
            return 0;
        }

        /// <summary>What the host does before the game runs: data path, scenes, bundles.</summary>
        public static void Start(string dataPath)
        {
            Host.Reset();
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            // Every static method of every type is checked, private ones included, so the private
            // scene and bundle methods are found. A method may carry both attributes. Each lambda
            // captures its own m, because foreach gives each pass a new variable.
            foreach (MethodInfo m in typeof(Program).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                SceneAttribute scene = m.GetCustomAttribute<SceneAttribute>();
                if (scene != null) Host.RegisterScene(scene.name, () => m.Invoke(null, null));
                if (m.IsDefined(typeof(BundlesAttribute))) Host.Build(() => m.Invoke(null, null));
            }
        }

        /// <summary>One command line.</summary>
        public static void Run(string line)
        {
            // Empty entries are dropped, so repeated spaces make no empty words. A command missing
            // a word it needs throws, and Main prints the error.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // rest is the raw text from the third word to the end, with its inner spacing kept:
            // for native name x  y, it is x  y.
            string rest = w.Length > 2 ? line.Substring(line.IndexOf(w[2], line.IndexOf(w[1]) + w[1].Length)) : null;
            switch (w[0])
            {
                case "scene":
                    Host.LoadScene(w[1]);
                    break;
                case "send":
                    // The message argument is likewise the raw text from the fourth word on, or an
                    // empty string when there is none.
                    Find(w[1]).SendMessage(w[2], w.Length > 3 ? line.Substring(line.IndexOf(w[3], line.IndexOf(w[2]) + w[2].Length)) : "");
                    break;
                case "native":
                    NativeHost.Set(w[1], rest ?? "");
                    break;
                case "frames":
                    // 1 ms a frame, as the tests' RunUntil, so that server replies arrive while frames run.
                    for (int i = int.Parse(w[1]); i > 0; i--) { Host.RunFrame(); System.Threading.Thread.Sleep(1); }
                    break;
                case "key":
                    // The key is parsed case-insensitively, held for one frame and released on the
                    // next, so the game sees both a press and a release.
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Input.SetKey(key, true);
                    Host.RunFrame();
                    Input.SetKey(key, false);
                    Host.RunFrame();
                    break;
                case "touch":
                    Touches.Run(w.Skip(1).ToArray());
                    break;
                case "toggle":
                    // Any third word other than on turns the toggle off.
                    Find(w[1]).GetComponent<UnityEngine.UI.Toggle>().isOn = w[2] == "on";
                    break;
                case "screen":
                    // The device: `screen <width> <height> [platform]`, e.g. `screen 1125 2436 IPhonePlayer`.
                    Screen.width = int.Parse(w[1]);
                    Screen.height = int.Parse(w[2]);
                    if (w.Length > 3) Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), w[3], true);
                    break;
                case "show":
                    Console.Write(Show.Describe(Find(w[1])));
                    break;
                case "call":
                    Call(Find(w[1]), w[2], w.Skip(3).ToArray());
                    break;
                default:
                    Console.WriteLine("unknown command: " + w[0]);
                    break;
            }
        }

        /// <summary>An active object by name, or any object (inactive ones too) by that name.</summary>
        public static GameObject Find(string name)
        {
            // GameObject.Find returns only active objects, hence the fallback.
            GameObject go = GameObject.Find(name);
            if (go == null) go = Host.FindInactive(name);
            if (go == null) throw new ArgumentException("no GameObject named " + name);
            return go;
        }

        /// <summary>
        /// Calls a public method that the game's other code calls with more than one string: arguments are
        /// converted from text, and a callback prints a line when it is called.
        /// </summary>
        public static object Call(GameObject go, string method, string[] args)
        {
            // The first component, in GetComponents order, with a public method of that name and
            // argument count wins; overloads are told apart only by count.
            foreach (Component c in go.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType, method);
                object result = m.Invoke(c, values);
                // An IEnumerator result is started as a coroutine on that component rather than
                // printed.
                if (result is System.Collections.IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
                else if (m.ReturnType != typeof(void)) Console.WriteLine("result: " + result);
                return result;
            }
            throw new ArgumentException("no public method " + method + " with " + args.Length + " arguments on " + go.name);
        }

        private static object Convert(string text, Type t, string method)
        {
            // Checks run in this order, so null gives null for any type, and text starting with {
            // is read as JSON for any type not matched before it.
            if (text == "null") return null;
            // - stands for an empty string, which a space-split line cannot hold.
            if (t == typeof(string)) return text == "-" ? "" : text;
            if (t == typeof(GameObject)) return Find(text);
            if (typeof(Component).IsAssignableFrom(t)) return Find(text).GetComponent(t);
            if (t == typeof(Vector3))
            {
                // Invariant-culture floats: 0,1.5,2 gives Vector3(0, 1.5, 2).
                float[] f = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(f[0], f[1], f[2]);
            }
            if (t == typeof(Dictionary<string, string>))
                return LitJson.JsonMapper.ToObject<Dictionary<string, string>>(text);
            if (text.StartsWith("{")) return LitJson.JsonMapper.ToObject(text, t);
            // The word itself is ignored here; the method name is passed so the printed line names
            // the called method.
            if (typeof(Delegate).IsAssignableFrom(t)) return Callback(t, method);
            if (t.IsEnum) return Enum.Parse(t, text, true);
            if (t == typeof(Color32[])) // "r,g,b,a;r,g,b,a..."
                return text.Split(';').Select(c => c.Split(',').Select(byte.Parse).ToArray()).Select(b => new Color32(b[0], b[1], b[2], b[3])).ToArray();
            // Ints, floats, bools and the like parse with the invariant culture, so 1.5 reads the
            // same on every locale.
            return System.Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        private static Delegate Callback(Type t, string method)
        {
            // Builds a lambda of the delegate's own type with parameters that mirror Invoke. Each
            // argument is boxed into an object array and passed with the method name to
            // PrintCallback. For example, an Action<string, int> for Load called with ("a", 3)
            // prints callback: Load(a, 3).
            MethodInfo invoke = t.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
            var print = typeof(Program).GetMethod(nameof(PrintCallback), BindingFlags.Static | BindingFlags.NonPublic);
            var argArray = System.Linq.Expressions.Expression.NewArrayInit(typeof(object),
                ps.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object))));
            var body = System.Linq.Expressions.Expression.Call(print, System.Linq.Expressions.Expression.Constant(method), argArray);
            return System.Linq.Expressions.Expression.Lambda(t, body, ps).Compile();
        }

        private static void PrintCallback(string method, object[] args)
        {
            Console.WriteLine("callback: " + method + "(" + string.Join(", ", args.Select(a => a?.ToString() ?? "null")) + ")");
        }
    }
}
