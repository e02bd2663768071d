// The Unity player's part: one launch of the game on a data folder (scenes and prefabs registered, scene 0
// loaded, frames run until the field shows), and the commands that turn a person's taps, drags, key and button
// presses into input and print what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GamePlayer
{
    public class Player
    {
        /// <summary>The Parse address that ParseHelper names; requests to it go to the Parse stand-in.</summary>
        public string ParseAddress = "https://api.parse.com/";

        /// <summary>Frames a second (the game sets targetFrameRate 30; Time.deltaTime is 1/30 s).</summary>
        public const int Fps = 30;

        /// <summary>The most frames a launch waits for the field.</summary>
        public int LaunchFrames = 30 * Fps;

        readonly TextWriter output;
        bool paused;

        /// <summary>Errors and exceptions the game logged since the launch.</summary>
        public readonly List<string> Errors = new List<string>();

        public string DataDir { get; private set; }
        public bool Stopped { get; private set; } = true;

        /// <summary>Output goes to this writer (standard output when null) and is also returned by Run.</summary>
        public Player(TextWriter output = null)
        {
            this.output = output ?? Console.Out;
        }

        /// <summary>Starts the game on the data folder: a new process's state, the Parse stand-in, the prefabs and
        /// the scenes; loads scene 0 and runs frames until the field shows (or the title stops on an error).</summary>
        public void Launch(string dataDir)
        {
            Engine.Reset();
            Errors.Clear();
            paused = false;
            Directory.CreateDirectory(dataDir);
            DataDir = Path.GetFullPath(dataDir);
            Engine.DataPath = DataDir;
            Application.logMessageReceived += (condition, stack, type) =>
            {
                if (type != LogType.Log && type != LogType.Warning) Errors.Add(type + ": " + condition);
            };
            WWW.AddressMap[ParseAddress] = Parse.ParseServer.Start(DataDir);

            Prefabs.Register();
            SceneManager.RegisterScene(0, Scenes.Title);
            SceneManager.RegisterScene(1, Scenes.Game);
            SceneManager.LoadScene(0);
            Stopped = false;

            for (int i = 0; i < LaunchFrames && !FieldShows() && !TitleStopped(); i++) Step();
            if (FieldShows()) Frames(Fps / 2);   // the first checks fill the labels (GameController.CheckLoop)
            else Write("the game did not reach the field; `show` tells where it stands");
        }

        /// <summary>The player stops: PlayerPrefs are written and the Parse stand-in ends.</summary>
        public void Stop()
        {
            if (Stopped) return;
            Stopped = true;
            PlayerPrefs.Save();
            Parse.ParseServer.Stop();
        }

        /// <summary>True once the title has handed over: scene 0 is gone and GameController runs.</summary>
        public bool FieldShows()
        {
            var game = GameController.instance;
            return game && game.isActiveAndEnabled && game.isLoad;
        }

        bool TitleStopped()
        {
            var title = UnityEngine.Object.FindObjectOfType<TitleLoading>();
            return title && (title.abusePopup.activeSelf || title.loadingLabel.text == "Loading Error");
        }

        /// <summary>One frame.</summary>
        public void Step()
        {
            try { Engine.Frame(); }
            catch (Exception e) { Write("exception in frame: " + e); }
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n && !Engine.QuitRequested; i++) Step();
        }

        /// <summary>Runs one command line; returns what it printed.</summary>
        public string Run(string line)
        {
            var sb = new StringBuilder();
            current = sb;
            try { Command(line.Trim()); }
            catch (Exception e) { Write("error: " + e.Message); }
            finally { current = null; }
            if (Engine.QuitRequested && !Stopped)
            {
                Write("the game quit");
                Stop();
            }
            return sb.ToString();
        }

        StringBuilder current;

        void Write(string text)
        {
            output.WriteLine(text);
            current?.AppendLine(text);
        }

        void Command(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return;
            if (Stopped) { Write("the player has stopped"); return; }
            string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "tap": Tap(rest); break;
                case "drag": Drag(rest); break;
                case "press": Press(rest); break;
                case "type": Type(rest); break;
                case "key": Key(rest); break;
                case "wait": Wait(Number(rest)); break;
                case "pause": Pause(true); break;
                case "resume": Pause(false); break;
                case "sleep": Thread.Sleep(TimeSpan.FromSeconds(Number(rest))); break;
                case "push": Push(rest); break;
                case "show": Show(); break;
                case "quit": Pause(true); Stop(); Write("saved and stopped"); break;
                default: Write("unknown command: " + words[0] + " (tap drag press type key wait pause resume sleep push show quit)"); break;
            }
        }

        static float Number(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        bool Running()
        {
            if (!paused) return true;
            Write("the app is in the background; `resume` first");
            return false;
        }

        // ---- a person's input ----

        /// <summary>A finger touches the screen over the object and lifts in the next frame.</summary>
        void Tap(string name)
        {
            if (!Running()) return;
            GameObject target = Find(name, true);
            if (target == null) { Write("no active object " + name); return; }
            Camera cam = Camera.main;
            Vector3 p = cam.WorldToScreenPoint(target.transform.position);
            if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height)
            {
                Write(name + " is off the screen (drag the field first)");
                return;
            }
            var point = new Vector2(p.x, p.y);
            Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
            Step();
            Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended });
            Step();
            Frames(3);
        }

        /// <summary>A finger drags from the screen's middle by dy pixels (up when positive), or by dx, dy ("DX DY";
        /// right when dx is positive), over ten frames, lifts, and the field glides for a second.</summary>
        void Drag(string rest)
        {
            if (!Running()) return;
            string[] n = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var move = n.Length > 1 ? new Vector2(Number(n[0]), Number(n[1])) : new Vector2(0f, Number(rest));
            const int steps = 10;
            var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Input.SetTouches(new Touch { fingerId = 0, position = start, phase = TouchPhase.Began });
            Step();
            for (int i = 1; i <= steps; i++)
            {
                Input.SetTouches(new Touch { fingerId = 0, position = start + move * ((float)i / steps), phase = TouchPhase.Moved });
                Step();
            }
            Input.SetTouches(new Touch { fingerId = 0, position = start + move, phase = TouchPhase.Ended });
            Step();
            Frames(Fps);
        }

        /// <summary>What a control of the scene does: the shown, interactable control that calls METHOD on the
        /// object (with ARG, where it holds a fixed one) is pressed, and every call it holds runs; a toggle sets its
        /// own isOn.</summary>
        void Press(string rest)
        {
            if (!Running()) return;
            string[] parts = rest.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) { Write("usage: press OBJECT METHOD [ARG]"); return; }
            GameObject target = Find(parts[0], false);
            if (target == null) { Write("no object " + parts[0]); return; }
            string arg = parts.Length > 2 ? parts[2] : null;
            Toggle toggle = target.GetComponent<Toggle>();
            if (toggle != null && parts[1] == "isOn")
            {
                if (!Controls.Shown(target)) { Write("the toggle " + parts[0] + " is not shown"); return; }
                if (!Call(toggle, parts[1], arg)) Write("usage: press " + parts[0] + " isOn true|false");
                Step();
                return;
            }
            Control control = Controls.Find(target, parts[1], arg);
            if (control == null) { Write("no shown button calls " + target.name + "." + parts[1] + (arg == null ? "" : " " + arg)); return; }
            Toggle holder = control.GetComponent<Toggle>();
            if (holder != null) Call(holder, "isOn", arg);
            else foreach (Control.Call call in control.calls)
                if (!Call(call.target, call.method, call.argument ?? arg)) Write("no method " + call.method + " on " + call.target.name);
            Step();
        }

        bool Call(object receiver, string name, string arg)
        {
            Type type = receiver.GetType();
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args;
                if (ps.Length == 0 && arg == null) args = new object[0];
                else if (ps.Length == 1 && arg != null && TryConvert(arg, ps[0].ParameterType, out object value)) args = new[] { value };
                else if (ps.Length == 1 && arg == null && typeof(BaseEventData).IsAssignableFrom(ps[0].ParameterType))
                    args = new object[] { new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) } };
                else if (ps.Length == 1 && arg == null && ps[0].IsOptional) args = new[] { ps[0].DefaultValue };
                else continue;
                Invoke(() => m.Invoke(receiver, args), name);
                return true;
            }
            PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.CanWrite && arg != null && TryConvert(arg, p.PropertyType, out object v))
            {
                Invoke(() => p.SetValue(receiver, v), name);
                return true;
            }
            return false;
        }

        void Invoke(Action action, string name)
        {
            try { action(); }
            catch (TargetInvocationException e) { Write("exception in " + name + ": " + (e.InnerException ?? e)); }
            catch (Exception e) { Write("exception in " + name + ": " + e); }
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string)) value = text;
            else if (type == typeof(int) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) value = i;
            else if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) value = f;
            else if (type == typeof(bool) && bool.TryParse(text, out bool b)) value = b;
            else if (type.IsEnum && Enum.TryParse(type, text, true, out object e)) value = e;
            return value != null;
        }

        /// <summary>Text typed into an InputField.</summary>
        void Type(string rest)
        {
            if (!Running()) return;
            string[] parts = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            GameObject target = parts.Length > 0 ? Find(parts[0], true) : null;
            InputField field = target == null ? null : target.GetComponent<InputField>();
            if (field == null) { Write("no active input field " + (parts.Length > 0 ? parts[0] : "")); return; }
            field.text = parts.Length > 1 ? parts[1] : "";
            Step();
        }

        /// <summary>A key goes down in one frame and up in the next (Escape is Android's back key).</summary>
        void Key(string name)
        {
            if (!Running()) return;
            if (!Enum.TryParse(name, true, out KeyCode key)) { Write("no key " + name); return; }
            Input.SetKeyDown(key);
            Step();
            Input.SetKeyUp(key);
            Step();
        }

        void Wait(float seconds)
        {
            if (!Running()) return;
            Frames((int)Math.Round(seconds * Fps));
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        void Pause(bool value)
        {
            if (paused == value) return;
            paused = value;
            Engine.Pause(value);
            if (!value) Step();
        }

        /// <summary>A push notification arrives: the JSON's "message" (else its "name") is the message and the other
        /// members (or the "additionalData" object) are the additional data. "tapjoy JSON": a Tapjoy message reaches
        /// the Java side, whose native ad holds it until the game polls it.</summary>
        void Push(string json)
        {
            bool tapjoy = json.StartsWith("tapjoy ", StringComparison.Ordinal);
            if (tapjoy) json = json.Substring(7).Trim();
            if (!(MiniJSON.Json.Deserialize(json) is Dictionary<string, object> data)) { Write("push needs a JSON object"); return; }
            if (tapjoy)
            {
                AndroidBridge.NativeAd.GetInstance().SetTapjoyMessage(json);
                return;
            }
            string message = data.TryGetValue("message", out object m) ? m?.ToString() : data.TryGetValue("name", out object n) ? n?.ToString() : "";
            Dictionary<string, object> extra;
            if (data.TryGetValue("additionalData", out object inner) && inner is Dictionary<string, object> d) extra = d;
            else
            {
                extra = new Dictionary<string, object>(data);
                extra.Remove("message");
            }
            OneSignal.Deliver(message, extra);
            if (!paused) Step();
        }

        // ---- what is on screen ----

        /// <summary>Every visible Text with its path, then the wallet, the mode, what is open, the side buttons, the ads
        /// on the screen and the scheduled reminders.</summary>
        void Show()
        {
            foreach (GameObject root in Engine.SceneRoots())
                foreach (var (path, text) in Texts(root, root.name))
                    Write(path + ": " + text.Replace("\r", "").Replace("\n", " / "));
            if (!FieldShows()) { Write("title: the game is not on the field"); return; }
            var seeds = SeedManager.instance;
            Write(string.Format("wallet: seeds {0}, gems {1}, coins {2}, tickets {3}",
                seeds.seedAmount.ToUnitString(), seeds.GetGemAmount(), seeds.GetCoinAmount(), seeds.GetTicketAmount()));
            var ui = UIController.instance;
            string mode = ui.uiMode.ToString();
            if (ui.uiMode == UIController.UI_MODE.PET && ui.focusArea) mode += " " + ui.focusArea.name;
            Write(string.Format(CultureInfo.InvariantCulture, "mode: {0}, camera at y {1:0.0}{2}", mode,
                Camera.main.transform.position.y, paused ? " (in the background)" : ""));
            var open = new List<string>();
            foreach (FieldInfo f in typeof(PopupManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = f.GetValue(PopupManager.instance);
                GameObject go = value is Component c ? c.gameObject : value as GameObject;
                if (go && go.activeInHierarchy && !open.Contains(go.name)) open.Add(go.name);
            }
            Transform popups = PopupManager.instance.transform;
            for (int i = 0; i < popups.childCount; i++)
            {
                GameObject go = popups.GetChild(i).gameObject;
                if (go.activeSelf && !open.Contains(go.name)) open.Add(go.name);
            }
            foreach (GameObject menu in ui.menus) if (menu.activeInHierarchy) open.Add(menu.name);
            if (MinigameController.instance.isPlay()) open.Add("minigame");
            if (ShareScript.instance.isSharing) open.Add("share frame");
            if (TutorialManager.instance.isShow)
                open.Add("tutorial " + (TutorialManager.TYPE)TutorialManager.instance.tutorialIndex + " at " +
                    TutorialManager.instance.GetComponent<Animator>().playedState);
            Write("open: " + (open.Count == 0 ? "-" : string.Join(", ", open)));
            var buttons = new List<string>();
            Navigation nav = ui.navigation;
            foreach (Button b in new[] { nav.questButton, nav.rewardButton, nav.careButton, nav.pubButton, AdController.instance.adButton })
                if (b.gameObject.activeInHierarchy) buttons.Add(b.name);
            if (buttons.Count > 0) Write("buttons: " + string.Join(", ", buttons));
            Write(string.Format("ads: banner {0}, interstitials shown {1}, rewarded videos shown {2}, native ad {3}, placements {4}",
                MoPub.BannerVisible ? "shown" : "hidden", MoPub.InterstitialsShown, MoPub.RewardedVideosShown,
                AndroidBridge.NativeAd.Showing ? "shown" : "hidden", TapjoyUnity.TJPlacement.Shown.Count == 0 ? "-" : string.Join(" ", TapjoyUnity.TJPlacement.Shown)));
            foreach (var n in UM_NotificationController.Instance.Scheduled)
                Write(string.Format("notification in {0}s: {1}: {2}", n.seconds, n.title, n.message));
        }

        /// <summary>The visible texts: on active objects, and not under a CanvasGroup faded out to alpha 0.</summary>
        static IEnumerable<(string, string)> Texts(GameObject go, string path)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (!go.activeSelf || group != null && group.alpha == 0f) yield break;
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0) yield return (path, text.text);
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) yield return (path, toggle.isOn ? "[x]" : "[ ]");
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                foreach (var t in Texts(child, path + "/" + child.name)) yield return t;
            }
        }

        // ---- finding objects ----

        /// <summary>An object by name or by path (the end of its path from the scene root, e.g. area_3 or
        /// Popups/PopupGem), with "#N" for the N-th of several (e.g. MenuUpgradePanel(Clone)#2); active ones
        /// first, and inactive ones too unless onlyActive.</summary>
        internal static GameObject Find(string name, bool onlyActive, IEnumerable<GameObject> roots = null)
        {
            int nth = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) && n > 0)
            {
                nth = n;
                name = name.Substring(0, hash);
            }
            var active = new List<GameObject>();
            var all = new List<GameObject>();
            foreach (GameObject root in roots ?? Engine.SceneRoots()) Collect(root, root.name, name, active, all);
            List<GameObject> matches = active.Count > 0 || onlyActive ? active : all;
            return nth <= matches.Count ? matches[nth - 1] : null;
        }

        static void Collect(GameObject go, string path, string name, List<GameObject> active, List<GameObject> all)
        {
            if (path == name || path.EndsWith("/" + name, StringComparison.Ordinal))
            {
                all.Add(go);
                if (go.activeInHierarchy) active.Add(go);
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                Collect(child, path + "/" + child.name, name, active, all);
            }
        }
    }
}
