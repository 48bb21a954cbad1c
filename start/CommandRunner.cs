using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Runs the game's frames and the typed commands that stand for the player's taps, one command
    /// a line:
    ///   tap X Y                 a touch at a screen point (finger down, then up), then the frames it takes
    ///   down X Y                the finger goes down at a screen point and stays down (held) until up
    ///   move X Y [N]            the held finger moves to a screen point over N frames (8 when not given)
    ///   up                      the held finger is lifted where it is
    ///   call OBJECT METHOD [ARG] the press of a UI element: calls the handler on the active object of that
    ///                           name (or path), or on the active component of that type name; OBJECT#N
    ///                           takes the N-th such object (from 1) where several share the name; at most
    ///                           one argument, as a UI event passes one, converted to the parameter's type
    ///                           ("quoted text" keeps spaces; for an engine object, the object of the scene
    ///                           so named); then one frame runs. The handler may be non-public: a prefab's
    ///                           pointer events call those too. What runs only once a purchase is paid is
    ///                           refused
    ///   frames N                runs N frames
    ///   screen                  prints the active objects and the texts of their Text components
    ///   quit                    quits the application as the engine does (PlayerPrefs are written) and ends
    /// Tests can drive it the same way through Execute.
    /// </summary>
    public class CommandRunner
    {
        /// <summary>
        /// The most frames Boot runs while waiting for the login screen or the farm.
        /// </summary>
        public int MaxBootFrames = 3000;

        readonly TextWriter m_output;

        public CommandRunner(TextWriter output)
        {
            m_output = output;
        }

        /// <summary>
        /// Builds the startup scene and runs frames until the game waits at the login screen or at
        /// the farm; false when MaxBootFrames ran out first.
        /// </summary>
        public bool Boot()
        {
            StartupScene.Load();
            if (!Player.RunUntil(IsSettled, MaxBootFrames))
            {
                return false;
            }
            // one more frame, so what has just appeared has started
            Player.Step();
            return true;
        }

        /// <summary>
        /// The login screen is up, or the farm has finished loading and is being played.
        /// </summary>
        public static bool IsSettled()
        {
            if (UnityEngine.Object.FindObjectOfType<UiLoginUI>() != null)
            {
                return true;
            }
            if (Q.Game.QStateManager.instance == null || !(Q.Game.QStateManager.instance.GetCurrentState() is GSGamePlay))
            {
                return false;
            }
            return FVApplication.instance.m_session != null && !FVApplication.instance.m_session.IsLoading;
        }

        /// <summary>
        /// Runs one command line; false once the command was quit (or the game asked to quit).
        /// </summary>
        public bool Execute(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0)
            {
                return true;
            }
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "tap":
                        Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                        break;
                    case "down":
                        m_fingerAt = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                        Touch(m_fingerAt, TouchPhase.Began);
                        break;
                    case "move":
                        Vector2 from = m_fingerAt;
                        m_fingerAt = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                        int steps = words.Count > 3 ? int.Parse(words[3], CultureInfo.InvariantCulture) : 8;
                        for (int i = 1; i <= steps; i++)
                        {
                            Touch(Vector2.Lerp(from, m_fingerAt, i / (float)steps), TouchPhase.Moved);
                        }
                        break;
                    case "up":
                        Touch(m_fingerAt, TouchPhase.Ended);
                        break;
                    case "call":
                        Call(words[1], words[2], words.Skip(3).ToArray());
                        Player.Step();
                        break;
                    case "frames":
                        Player.Run(int.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "screen":
                        m_output.Write(Screen());
                        break;
                    case "quit":
                        Application.Quit();
                        return false;
                    default:
                        m_output.WriteLine("unknown command: " + words[0] + " (tap X Y | down X Y | move X Y [N] | up | call OBJECT METHOD [ARG] | frames N | screen | quit)");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentOutOfRangeException || e is FormatException || e is OverflowException)
            {
                m_output.WriteLine("bad command: " + line);
            }
            return !Application.QuitRequested;
        }

        /// <summary>
        /// Where the held finger of down/move/up is.
        /// </summary>
        Vector2 m_fingerAt;

        /// <summary>
        /// One frame with the finger in that phase.
        /// </summary>
        static void Touch(Vector2 position, TouchPhase phase)
        {
            Input.QueueTouch(position, phase);
            Player.Step();
        }

        /// <summary>
        /// Queues the touch and runs the frames that deliver it, and one more for what it set off.
        /// </summary>
        public void Tap(float x, float y)
        {
            Input.QueueTap(new Vector2(x, y));
            while (Input.QueuedFrames > 0)
            {
                Player.Step();
            }
            Player.Step();
        }

        /// <summary>
        /// What the game runs only once a purchase has been paid (the listener of IAPButton.onPurchaseComplete
        /// and what grants the sapphires): a purchase starts at the pack's IAPButton and ends at the billing
        /// stand-in's answer, never at a typed call.
        /// </summary>
        static readonly string[] s_paidOnly = { "UiInAppGemButton.OnClickBuy", "UiInAppController.OnPurchaseSapphiresClicked" };

        /// <summary>
        /// Calls the method on the named object as a UI element's press does (at most one argument);
        /// returns false (and says why) when there is no such object or method, or it is refused.
        /// </summary>
        public bool Call(string objectName, string methodName, params string[] args)
        {
            if (args.Length > 1)
            {
                m_output.WriteLine("call: a UI element passes at most one argument");
                return false;
            }
            List<object> targets = FindTargets(objectName);
            if (targets.Count == 0)
            {
                m_output.WriteLine("call: no active object or component named " + objectName);
                return false;
            }
            foreach (object target in targets)
            {
                foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (method.Name != methodName || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    int required = parameters.Count(p => !p.IsOptional);
                    if (args.Length < required || args.Length > parameters.Length || parameters.Length > 1)
                    {
                        continue;
                    }
                    if (s_paidOnly.Contains(method.DeclaringType.Name + "." + methodName))
                    {
                        m_output.WriteLine("call: " + method.DeclaringType.Name + "." + methodName + " runs only once a purchase is paid; the pack's IAPButton starts one");
                        return false;
                    }
                    object[] values = new object[parameters.Length];
                    bool converted = true;
                    for (int i = 0; i < parameters.Length && converted; i++)
                    {
                        if (i < args.Length)
                        {
                            converted = TryConvert(args[i], parameters[i].ParameterType, out values[i]);
                        }
                        else
                        {
                            values[i] = parameters[i].DefaultValue;
                        }
                    }
                    if (!converted)
                    {
                        continue;
                    }
                    try
                    {
                        object result = method.Invoke(target, values);
                        if (method.ReturnType != typeof(void))
                        {
                            m_output.WriteLine("call: " + methodName + " returned " + (result == null ? "null" : result.ToString()));
                        }
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                    return true;
                }
            }
            m_output.WriteLine("call: " + objectName + " has no method " + methodName + " taking " + args.Length + " argument(s)");
            return false;
        }

        /// <summary>
        /// The active object of that name or path with its components, then the active components
        /// whose type is named so; for NAME#N, the N-th active object of that name or with a
        /// component of that type, with its components.
        /// </summary>
        static List<object> FindTargets(string objectName)
        {
            List<object> targets = new List<object>();
            int hash = objectName.LastIndexOf('#');
            if (hash > 0)
            {
                string name = objectName.Substring(0, hash);
                int n = int.Parse(objectName.Substring(hash + 1), CultureInfo.InvariantCulture);
                GameObject nth = Player.SceneObjects().Where(o => o.activeInHierarchy && (o.name == name || o.GetComponents<Component>().Any(c => c.GetType().Name == name))).Skip(n - 1).FirstOrDefault();
                if (nth != null)
                {
                    targets.AddRange(nth.GetComponents<Component>());
                    targets.Add(nth);
                }
                return targets;
            }
            GameObject go = GameObject.Find(objectName);
            if (go != null)
            {
                targets.AddRange(go.GetComponents<Component>());
                targets.Add(go);
            }
            foreach (GameObject sceneObject in Player.SceneObjects())
            {
                if (!sceneObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in sceneObject.GetComponents<Component>())
                {
                    if (component.GetType().Name == objectName || component.GetType().FullName == objectName)
                    {
                        targets.Add(component);
                    }
                }
            }
            return targets;
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (text == "null" && (!underlying.IsValueType || underlying != type))
            {
                return true;
            }
            try
            {
                if (underlying == typeof(string) || underlying == typeof(object))
                {
                    value = text;
                }
                else if (underlying.IsEnum)
                {
                    value = Enum.Parse(underlying, text, true);
                }
                else if (underlying == typeof(bool))
                {
                    value = text == "1" || bool.Parse(text);
                }
                else if (underlying.IsPrimitive || underlying == typeof(decimal))
                {
                    value = Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
                }
                else if (underlying == typeof(GameObject) || typeof(Component).IsAssignableFrom(underlying))
                {
                    // as a button passes its own component: the scene's object of that name (NAME#N)
                    value = FindTargets(text).FirstOrDefault(underlying.IsInstanceOfType);
                    return value != null;
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }

        /// <summary>
        /// The active objects as a tree, each with the text of its Text component.
        /// </summary>
        public static string Screen()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("--- screen ---");
            foreach (GameObject go in Player.SceneObjects())
            {
                if (go.transform.parent == null && go.activeSelf)
                {
                    AppendObject(text, go.transform, 0);
                }
            }
            text.AppendLine("--- end of screen ---");
            return text.ToString();
        }

        static void AppendObject(StringBuilder text, Transform transform, int depth)
        {
            text.Append(' ', depth * 2).Append(transform.name);
            // GetComponents, not GetComponent: asking a placeholder for a component would add one.
            UnityEngine.UI.Text label = transform.gameObject.GetComponents<UnityEngine.UI.Text>().FirstOrDefault();
            if (label != null && !string.IsNullOrEmpty(label.text))
            {
                text.Append(": \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            }
            text.AppendLine();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    AppendObject(text, child, depth + 1);
                }
            }
        }

        /// <summary>
        /// Words separated by spaces; "double quotes" keep spaces inside one word.
        /// </summary>
        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in line ?? string.Empty)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    word = word ?? new StringBuilder();
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                        word = null;
                    }
                }
                else
                {
                    word = (word ?? new StringBuilder()).Append(c);
                }
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
