using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Launcher
{
    /// <summary>
    /// What the Unity player and the first scene do: the scene's root "Main" with the game's Main component,
    /// then the frame loop at 30 frames a second. Commands typed on standard input run between frames:
    ///   show              the active UI, one line per active node: path, text/image/toggle/slider/input
    ///   click PATH        a touch on that node (pointer enter, down, up, click, exit)
    ///   input PATH TEXT   types TEXT into the InputField on that node and ends the edit (a Slider there is dragged to the number TEXT)
    ///   tap PATH          a touch on the screen where the camera shows that scene object (a building of the city ...)
    ///   wait N            runs N frames at 30 a second
    ///   quit              quits the player
    /// A few frames run at the start and after each command. The argument "teach" turns on the scene's teaching switch
    /// (Main.IsShowTeach, a value that the scene sets; off without it): a role logging in goes through the tutorial. The argument
    /// "recharge" turns on the scene's recharge switch (Main.IsOpenRecharge, likewise): the main page shows the first recharge,
    /// month card and growth fund buttons; every payment still answers unpaid.
    /// </summary>
    public static class Program
    {
        const int FramesAfterCommand = 5;

        public static int Main(string[] args)
        {
            // Main is looked up by name in the game's assembly, so the launcher needs no
            // compile-time reference to it; without it the run ends with exit code 1.
            Type mainType = Assembly.Load("Assembly-CSharp").GetType("Main");
            if (mainType == null)
            {
                Console.Error.WriteLine("The game's Main class is not in the build.");
                return 1;
            }
            bool quit = false;
            // The loop checks this flag once per turn, so a quit takes effect after the current
            // command or frame.
            Application.quitting += () => quit = true;
            BlockingCollection<string> commands = new BlockingCollection<string>();
            // ReadLine blocks, so input is read on its own thread and frames keep running while
            // nothing is typed; end of input marks the queue complete.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            });
            // A background thread does not keep the process alive once Main returns, even while
            // blocked in ReadLine.
            reader.IsBackground = true;
            reader.Start();

            StartScene(mainType, Array.IndexOf(args, "teach") >= 0, Array.IndexOf(args, "recharge") >= 0);
            // Start of the new components runs on the first frame, before any command.
            EngineLoop.Run(FramesAfterCommand);
            Stopwatch clock = Stopwatch.StartNew();
            long frames = 0;
            while (!quit)
            {
                string command;
                // TryTake does not wait: with no command queued the loop steps a frame instead.
                // The frames after a command are not counted by the pacing below.
                if (commands.TryTake(out command))
                {
                    Execute(command.Trim());
                    EngineLoop.Run(FramesAfterCommand);
                    continue;
                }
                // True only after end of input and once every queued command has run, so piped
                // commands all run before the loop ends.
                if (commands.IsCompleted)
                {
                    break;
                }
                EngineLoop.Step();
                frames++;
                // Frame n is due n*1000/30 ms after start: frame 30 at 1000 ms, so with 980 ms on
                // the clock the loop sleeps 20.
                int wait = (int)(frames * 1000 / 30 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
                else if (wait < -1000)
                {
                    // More than a second behind: the count restarts from the clock instead of
                    // running frames back to back; at 4000 ms it becomes 120.
                    frames = clock.ElapsedMilliseconds * 30 / 1000;
                }
            }
            return 0;
        }

        /// <summary>
        /// The first scene: the platform SDK's object and the root "Main" with the game's Main component
        /// </summary>
        public static void StartScene(Type mainType, bool teach = false, bool recharge = false)
        {
            // Unity runs Awake inside AddComponent, so this object's Awake has run before Main's
            // component is added.
            new GameObject("AndroidSDKManager").AddComponent<SDKManager>();
            Component main = new GameObject("Main").AddComponent(mainType);
            // Set after AddComponent: Main's Awake and OnEnable have run with the field's own
            // value; Start, on the first frame, sees these.
            mainType.GetField("IsShowTeach").SetValue(main, teach);
            mainType.GetField("IsOpenRecharge").SetValue(main, recharge);
        }

        public static void Execute(string command)
        {
            // At most three parts, so the TEXT of input keeps its spaces and drag gets "DX DY" as
            // one part; a blank line does nothing.
            string[] parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return;
            }
            switch (parts[0])
            {
                case "show":
                    foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                    {
                        if (t.parent == null)
                        {
                            Show(t, t.name);
                        }
                    }
                    break;
                case "click":
                    WithNode(parts, 2, Click);
                    break;
                case "tap":
                    WithNode(parts, 2, Tap);
                    break;
                case "input":
                    WithNode(parts, 2, go => TypeInto(go, parts.Length > 2 ? parts[2] : ""));
                    break;
                case "drag":
                    WithNode(parts, 2, go => Drag(go, parts.Length > 2 ? parts[2] : ""));
                    break;
                case "wait":
                    int n;
                    // N is 1 when missing or not a number; 0 or less runs no frame. Each frame
                    // sleeps 33 ms (1000/30 in integers).
                    for (int i = parts.Length > 1 && int.TryParse(parts[1], out n) ? n : 1; i > 0; i--)
                    {
                        EngineLoop.Step();
                        Thread.Sleep(1000 / 30);
                    }
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("? " + command);
                    break;
            }
        }

        static void WithNode(string[] parts, int count, Action<GameObject> action)
        {
            // GameObject.Find finds active objects only, so an inactive node gives the same
            // message as a wrong path.
            GameObject go = parts.Length > 1 ? Node(parts[1]) : null;
            if (go == null)
            {
                Console.WriteLine("no active node " + (parts.Length > 1 ? parts[1] : ""));
                return;
            }
            action(go);
        }

        /// <summary>
        /// The active node at the path; a name written name[N] is the N-th (from 0) active child of that name, as `show` lists
        /// children of the same name (a list's items, tabs made from one template)
        /// </summary>
        public static GameObject Node(string path)
        {
            // Only the first [N] is read. Example: Canvas/List/Item[2]/Label gives parent
            // Canvas/List, name Item, index 2, rest Label. The slash is searched for from the
            // bracket back.
            int open = path.IndexOf('['), close = path.IndexOf(']', open + 1), slash = path.LastIndexOf('/', Math.Max(open, 0));
            // No bracket, or one in the first name: a plain Find.
            if (open < 0 || close < 0 || slash < 0)
            {
                return GameObject.Find(path);
            }
            GameObject parent = GameObject.Find(path.Substring(0, slash));
            string name = path.Substring(slash + 1, open - slash - 1), rest = path.Substring(close + 1).TrimStart('/');
            int index;
            if (parent == null || !int.TryParse(path.Substring(open + 1, close - open - 1), out index))
            {
                return null;
            }
            foreach (Transform child in parent.transform)
            {
                // Only active children are counted, as show numbers them.
                if (child.gameObject.activeSelf && child.name == name && index-- == 0)
                {
                    // The rest is found by name under that child, and must be active in the
                    // hierarchy.
                    Transform node = rest.Length == 0 ? child : child.Find(rest);
                    return node != null && node.gameObject.activeInHierarchy ? node.gameObject : null;
                }
            }
            return null;
        }

        static void Show(Transform t, string path)
        {
            // An inactive node is skipped with its whole subtree.
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            StringBuilder line = new StringBuilder(path);
            foreach (Component c in t.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled)
                {
                    continue;
                }
                if (c is InputField input)
                {
                    line.Append(" input=").Append(Quote(input.text));
                }
                else if (c is Text text)
                {
                    line.Append(" text=").Append(Quote(text.text));
                }
                else if (c is Image image)
                {
                    line.Append(" image=").Append(image.sprite != null ? image.sprite.name : "none");
                }
                else if (c is RawImage raw)
                {
                    line.Append(" image=").Append(raw.texture != null ? raw.texture.name : "none");
                }
                else if (c is Toggle toggle)
                {
                    line.Append(" toggle=").Append(toggle.isOn ? "on" : "off");
                }
                else if (c is Slider slider)
                {
                    line.Append(" slider=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
                }
                else if (c is Button)
                {
                    line.Append(" button");
                }
            }
            // Only UI nodes are printed, but every child is still walked, so UI under a scene
            // object is listed.
            if (t is RectTransform)
            {
                Console.WriteLine(line);
            }
            Dictionary<string, int> named = new Dictionary<string, int>();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                int before;
                named.TryGetValue(child.name, out before);
                // An inactive sibling adds nothing, so numbers agree with Node. Example: active
                // Item, inactive Item, active Item list as Item and Item[1].
                named[child.name] = before + (child.gameObject.activeSelf ? 1 : 0);
                Show(child, path + "/" + child.name + (before > 0 ? "[" + before + "]" : ""));
            }
        }

        static string Quote(string s)
        {
            // Backslashes are doubled first, so those added for quotes and newlines stay single.
            // Example: a"b becomes "a\"b".
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }

        /// <summary>What the input module raises for a touch that starts and ends on the node: down, up and click on the nearest node (itself or a parent) that handles clicks.</summary>
        static void Click(GameObject go)
        {
            Transform t = go.transform;
            // With no handler on the node or its parents the events go to the node itself.
            while (t != null && t.GetComponent<IPointerClickHandler>() == null)
            {
                t = t.parent;
            }
            GameObject target = t != null ? t.gameObject : go;
            Vector3 p = target.transform.position;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, pointerEnter = go, pointerPress = target };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// A touch at the screen point where the camera of the object's scene shows it. The stand-in lays out no UI to hit-test,
        /// so the input module raises down and up on the topmost active UI node that takes pointer events and stretches over
        /// its whole parent (the scene's touch surface, or a window that covers it), as Unity does for a touch there.
        /// </summary>
        static void Tap(GameObject go)
        {
            Camera cam = go.transform.root.GetComponentInChildren<Camera>() ?? Camera.main;
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            GameObject target = null;
            int order = int.MinValue;
            foreach (RectTransform rect in UnityEngine.Object.FindObjectsOfType<RectTransform>())
            {
                Canvas canvas = rect.GetComponentInParent<Canvas>();
                int sorting = canvas != null ? canvas.sortingOrder : 0;
                // Ties go to the one found later. Only anchors and the canvas' sorting order pick
                // the target; p is passed on as the event position.
                if (rect.gameObject.activeInHierarchy && rect.anchorMin == Vector2.zero && rect.anchorMax == Vector2.one && rect.GetComponent<IPointerUpHandler>() != null && sorting >= order)
                {
                    target = rect.gameObject;
                    order = sorting;
                }
            }
            if (target == null)
            {
                Console.WriteLine("nothing takes a touch at " + p);
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, pointerEnter = target, pointerPress = target };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>
        /// A touch pressed on the node and moved by DX DY screen pixels ("DX DY"), a step a frame, as the input module hands it on to the
        /// nearest node (itself or a parent) that handles drags: begin-drag and drag at the first move, a drag at each move after (its step
        /// as delta), end-drag at the release
        /// </summary>
        static void Drag(GameObject go, string by)
        {
            string[] xy = by.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float dx, dy;
            // Invariant culture: the decimal point is a dot whatever the machine's locale.
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            {
                Console.WriteLine("drag PATH DX DY");
                return;
            }
            Transform t = go.transform;
            while (t != null && t.GetComponent<IDragHandler>() == null)
            {
                t = t.parent;
            }
            GameObject target = t != null ? t.gameObject : go;
            const int steps = 10;
            // Example: DX 100, DY -50 gives ten steps of (10, -5). The start is the target's world
            // position, z dropped.
            Vector2 p = target.transform.position, step = new Vector2(dx / steps, dy / steps);
            PointerEventData data = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, pointerEnter = go, pointerPress = target };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            for (int i = 0; i < steps; i++)
            {
                data.delta = step;
                data.position += step;
                if (i == 0)
                {
                    ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
                }
                ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
                // A frame runs after each move, so code reading the drag in Update sees every
                // step.
                EngineLoop.Step();
            }
            data.delta = Vector2.zero;
            ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        }

        static void TypeInto(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>();
            Slider slider = go.GetComponent<Slider>();
            // An InputField wins when the node has both.
            if (field == null && slider != null)
            {
                // a slider dragged to the number
                float value;
                // AllowThousands reads 1,000 as 1000.
                if (!float.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                {
                    Console.WriteLine("input PATH NUMBER");
                    return;
                }
                // The Slider clamps to its range, rounds when it takes whole numbers, and raises
                // onValueChanged if the value changed.
                slider.value = value;
                return;
            }
            if (field == null)
            {
                Console.WriteLine("no InputField on " + go.name);
                return;
            }
            // Setting text does not end the edit, so onEndEdit is raised here with field.text,
            // what the field holds after the assignment.
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }
    }
}
