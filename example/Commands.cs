// The engine's part: the player's typed commands, one per line, each echoed with what it did.
// type <field> <text> | press <button> | key <KeyCode> | mouse <x> <y> |
// click <left|right|middle> [<x> <y> | <object>] | rotate <dx> <dy> | scroll <v> | wait <seconds> | show | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Normal.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Turns one line of text into simulated input or a state listing, runs frames where an effect
    /// has to take hold, and echoes the result as a "&gt; " line. Quit only records that the player
    /// asked to stop, so the caller's loop decides when to end.
    /// </summary>
    public class Commands
    {
        readonly TextWriter output;
        readonly bool paced;
        public bool Quit { get; private set; }

        /// paced: frames run in real time (the program); otherwise as fast as they can (tests).
        public Commands(TextWriter output, bool paced)
        {
            this.output = output;
            this.paced = paced;
        }

        /// <summary>
        /// Uses the invariant culture, so "0.5" means one half on any system locale. A malformed
        /// number throws FormatException, which Run turns into an error line.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        public void Run(string line)
        {
            // Empty entries are dropped, so extra spaces between words do no harm: "mouse  10
            // 20" still gives three words.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            // A missing argument indexes past the end of words and raises
            // IndexOutOfRangeException, so "mouse 10" prints an error line and the loop goes on.
            // Exception types outside the filter below still propagate to the caller.
            try
            {
                switch (words[0])
                {
                    case "type":
                    {
                        var field = Named(words[1]).GetComponent<TMP_InputField>();
                        // Everything after the field name is joined back with single spaces, so
                        // "type InputFieldRoomName my room" sets "my room". onEndEdit is then
                        // invoked by hand, since setting text does not raise it, and listeners
                        // such as the menu's room-name reader depend on it.
                        field.text = string.Join(" ", words.Skip(2));
                        field.onEndEdit.Invoke(field.text);
                        Say("typed '" + field.text + "' into " + words[1]);
                        break;
                    }
                    case "press":
                    {
                        // The name may contain spaces or be an index printed by show. A Button is
                        // pressed directly; otherwise each pointer-click handler on the object
                        // gets a synthetic event.
                        var target = Named(string.Join(" ", words.Skip(1)));
                        var button = target.GetComponent<Button>();
                        if (button != null) button.Press();
                        else foreach (var handler in target.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>())
                            handler.OnPointerClick(new PointerEventData(EventSystem.current));
                        // One frame runs before the echo, so whatever the press started has been
                        // processed by the time the next command or show looks.
                        Step(1);
                        Say("pressed " + target.name);
                        break;
                    }
                    case "key":
                    {
                        // Case is ignored, so "key escape" and "key Escape" give the same KeyCode.
                        // An unknown name throws ArgumentException.
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                        Input.PressKey(key);
                        Say("key " + key);
                        break;
                    }
                    case "mouse":
                        Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                        Say("mouse at " + Screen(Input.mousePosition));
                        break;
                    case "click":
                    {
                        // The index follows the array order: left is 0, right is 1, middle is 2.
                        int button = Array.IndexOf(new[] { "left", "right", "middle" }, words[1]);
                        if (button < 0) throw new ArgumentException("click left|right|middle");
                        string what = "";
                        // Exactly two words after the button, the first of them numeric, are taken
                        // as screen coordinates, as in "click left 400 300". Any other remainder
                        // is an object name or show index. With nothing after the button, the
                        // click lands at the current pointer position.
                        if (words.Length == 4 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                            Input.mousePosition = new Vector3(Number(words[2]), Number(words[3]), 0);
                        else if (words.Length > 2)
                        {
                            var target = Named(string.Join(" ", words.Skip(2)));
                            // The pointer moves before the button press, so scripts reading the
                            // mouse position during the click see it over the object.
                            Input.mousePosition = ScreenPoint(target);
                            what = target.name + " ";
                        }
                        Input.PressMouseButton(button);
                        Step(1);
                        Say("click " + words[1] + " " + what + "at " + Screen(Input.mousePosition));
                        break;
                    }
                    case "rotate":
                        // The middle button is held only for the one frame that carries the axis
                        // values, so scripts that rotate while it is held see the movement once;
                        // then it is released.
                        Input.HoldMouseButton(2, true);
                        Input.SetAxis("Mouse X", Number(words[1]));
                        Input.SetAxis("Mouse Y", Number(words[2]));
                        Step(1);
                        Input.HoldMouseButton(2, false);
                        Say("rotated by " + words[1] + " " + words[2]);
                        break;
                    case "scroll":
                        Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                        Say("scroll " + words[1]);
                        break;
                    case "wait":
                        // Seconds become frames at 0.02 s per frame: "wait 1" runs 50 frames and
                        // "wait 2.5" runs 125.
                        Step((int)Math.Round(Number(words[1]) / 0.02f));
                        Say("waited " + words[1] + " s");
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        Quit = true;
                        Say("quit");
                        break;
                    default:
                        Say("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
            {
                // Only argument, index, format and invalid-operation errors arrive here, each
                // costing one output line instead of the session.
                Say("error: " + e.Message);
            }
        }

        void Say(string text) => output.WriteLine("> " + text);

        /// Runs frames: in real time for the program, as fast as possible for tests.
        public void Step(int frames)
        {
            // Stops early once the application has asked to quit, so a long wait does not keep
            // running frames past that point.
            for (int i = 0; i < frames && !Application.isQuitRequested; i++)
            {
                var start = DateTime.UtcNow;
                Engine.Frame();
                if (paced)
                {
                    // Sleeps for the rest of the frame's deltaTime: with deltaTime 0.02 s and a
                    // frame that took 5 ms, it sleeps 15 ms. A frame slower than deltaTime gets no
                    // sleep, and the lag is not made up later.
                    var left = TimeSpan.FromSeconds(Time.deltaTime) - (DateTime.UtcNow - start);
                    if (left > TimeSpan.Zero) Thread.Sleep(left);
                }
            }
        }

        /// <summary>
        /// Truncates to whole pixels, so (400.7, 300.2) prints "400 300".
        /// </summary>
        static string Screen(Vector3 p) => ((int)p.x) + " " + ((int)p.y);

        /// The world objects: everything active that has a network view or a collider.
        public static List<GameObject> WorldObjects()
        {
            // Show prints indices into this list and Named resolves them against a fresh one. They
            // match only while the same objects exist, because a spawn or destroy in between can
            // shift every later index.
            return UnityEngine.Object.FindObjectsOfType<GameObject>()
                .Where(go => go.GetComponent<RealtimeView>() != null || go.GetComponent<Collider>() != null).ToList();
        }

        /// An object by the index that show prints, or the first active one by name.
        public static GameObject Named(string name)
        {
            // A number is tried as a show index first. Out of range, it falls back to a name
            // lookup, so "press 12" with five world objects looks for an object named "12".
            if (int.TryParse(name, out int index))
            {
                var world = WorldObjects();
                if (index >= 0 && index < world.Count) return world[index];
            }
            var found = UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(go => go.name == name);
            if (found == null) throw new ArgumentException("no active object named " + name);
            return found;
        }

        /// Where an object is seen on the screen: the middle of its collider, else its position.
        public static Vector3 ScreenPoint(GameObject go)
        {
            var camera = Camera.main;
            // Without a main camera the pointer stays where it is, so a click by name still
            // happens at the current position.
            if (camera == null) return Input.mousePosition;
            var collider = go.GetComponent<Collider>();
            var point = go.transform.position;
            // The collider's center is scaled by the world scale and added: a box centered 2 up on
            // an object of scale 1 is aimed 2 above its pivot. Other collider kinds use the pivot
            // itself.
            if (collider is BoxCollider box) point += Vector3.Scale(box.center, go.transform.lossyScale);
            else if (collider is SphereCollider sphere) point += Vector3.Scale(sphere.center, go.transform.lossyScale);
            return camera.WorldToScreenPoint(point);
        }

        public void Show()
        {
            var scene = SceneManager.GetActiveScene();
            output.WriteLine("scene: " + scene.name + " (" + scene.buildIndex + ")");
            var realtime = UnityEngine.Object.FindObjectOfType<Realtime>();
            // Printed only when a Realtime component exists, and of the two scenes only Game
            // builds one.
            if (realtime != null) output.WriteLine("connected: " + realtime.connected + " clientID: " + realtime.clientID);
            output.WriteLine("cursor: " + (Cursor.current != null ? Cursor.current.name : "default"));
            // Disabled Text components are skipped so hidden labels stay out of the listing. TMP
            // texts below are listed without that check.
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.enabled) output.WriteLine("text " + text.name + ": " + text.text);
            foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                output.WriteLine("text " + text.name + ": " + text.text);
            foreach (var button in UnityEngine.Object.FindObjectsOfType<Button>())
                output.WriteLine("button " + button.name);
            var world = WorldObjects();
            for (int i = 0; i < world.Count; i++)
            {
                var go = world[i];
                var view = go.GetComponent<RealtimeView>();
                // With no camera the point stays zero, and z = 0 prints "screen=-". The same
                // happens for objects behind the camera, where z is negative.
                var screen = Camera.main != null ? ScreenPoint(go) : Vector3.zero;
                // Lists active children that carry neither a collider nor a Text, such as
                // placeholder caps or crowns a script switched on, so a unit's visible gear shows
                // in its line.
                var children = string.Join(",", go.transform.Cast<Transform>().Where(c => c.gameObject.activeSelf
                    && c.GetComponent<Collider>() == null && c.GetComponent<Text>() == null).Select(c => c.name));
                output.WriteLine("[" + i + "] " + go.name + " tag=" + go.tag + " pos=" + go.transform.position
                    + (screen.z > 0 ? " screen=" + Screen(screen) : " screen=-")
                    + (view != null ? " owner=" + view.ownerIDSelf : "")
                    + (children.Length > 0 ? " children=" + children : ""));
            }
        }
    }
}
