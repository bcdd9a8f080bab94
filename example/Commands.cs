// Typed commands that stand for a player's clicks and reads of the screen:
//   call <Component>.<Method> [args...]   clicks: calls the method on the first live component (a last text
//                                          argument takes the rest of the line)
//                                          (<Component>[n] picks the n-th live one, from 0)
//   click <Component>.<field>[i]           clicks the Button or Toggle held in that field (the i-th of an array)
//   click <GameObject path>                clicks the Button or Toggle on that object (e.g. GarageUI/ChipTabs/Weapon)
//   type <Component>.<field> <text>       types into an InputField and leaves it (onEndEdit), or sets a string field
//   wait <seconds>                         lets the game run
//   show <Component>                       prints the component's labels (Text, InputField, Toggle; "(hidden)" when
//                                          not shown; of a list, those shown) and synced lists
//   scene                                  prints the active scene
// After each command the game runs for a short moment, as it would between two clicks.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Commands
    {
        /// <summary>
        /// Covers both public and private instance members, so commands can reach serialized
        /// private fields and non-public handlers. Call also adds static methods.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static void Execute(string line, TextWriter output)
        {
            // Splits into at most three parts: the verb, the target, and the rest of the line kept
            // whole. So "type Chat.input hello world" passes the text "hello world", and runs of
            // spaces between the first words are dropped.
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing, and the game is not run either.
            if (parts.Length == 0) return;
            try
            {
                switch (parts[0])
                {
                    // A missing target makes parts[1] throw, which the catch below prints as an
                    // error. Arguments are split on single spaces, so two spaces in a row give an
                    // empty argument.
                    case "call": Call(parts[1], parts.Length > 2 ? parts[2].Split(' ') : new string[0], output); break;
                    case "click": Click(parts[1], output); break;
                    case "type": Type(parts[1], parts.Length > 2 ? parts[2] : string.Empty, output); break;
                    // The invariant culture makes "0.5" parse the same under any locale. This case
                    // and the cases below return early, so only they skip the half-second run.
                    case "wait": Host.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); return;
                    case "show": Show(parts[1], output); return;
                    case "scene": output.WriteLine(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); return;
                    default: output.WriteLine("unknown command: " + parts[0]); return;
                }
            }
            catch (Exception e)
            {
                // Reflection's Invoke wraps a method's own exception, so the inner message is the
                // real cause. After an error, control still falls through to the run below.
                output.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Host.Run(0.5f);
        }

        /// <summary>
        /// Takes a component type name with an optional "[n]" suffix and returns the n-th found
        /// instance.
        /// </summary>
        public static Component Find(string typeName)
        {
            int index = 0;
            int bracket = typeName.IndexOf('[');
            if (bracket > 0)
            {
                // For "Toggle[2]", bracket is 6 and the length is 9, so Substring(7, 1) gives "2".
                // This expects the name to end with "]". A "[" at position 0 is not read as an
                // index.
                index = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
                typeName = typeName.Substring(0, bracket);
            }
            // Tries a namespace-qualified name in the game's assembly first, then a simple name in
            // the UI assembly, then a simple name in this assembly.
            System.Type type = typeof(GarageSceneController).Assembly.GetType(typeName)
                ?? typeof(Text).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName)
                ?? typeof(Commands).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
            if (type == null) throw new ArgumentException("no component type " + typeName);
            Component[] all = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().ToArray();
            Component[] live = all.Where(c => c.gameObject.activeInHierarchy).ToArray();
            // The index counts among components whose objects are active in the hierarchy; only
            // when none is active does it count among all found. ElementAtOrDefault yields null
            // past the end, which becomes the error below.
            Component found = (live.Length > 0 ? live : all).ElementAtOrDefault(index);
            if (found == null) throw new ArgumentException("no live " + typeName);
            return found;
        }

        static void Call(string target, string[] args, TextWriter output)
        {
            // The last dot splits the target, so a qualified type "Example.Foo.Bar" gives type
            // "Example.Foo" and method "Bar". A target with no dot makes Substring throw.
            int dot = target.LastIndexOf('.');
            Component c = Find(target.Substring(0, dot));
            string name = target.Substring(dot + 1);
            MethodInfo[] named = c.GetType().GetMethods(Members | BindingFlags.Static).Where(x => x.Name == name).ToArray();
            MethodInfo m = named.FirstOrDefault(x => x.GetParameters().Length == args.Length);
            // Else a last text argument takes the rest of the line (call ServerOperator.AdminMessage Server restarts soon).
            MethodInfo text = named.FirstOrDefault(x => x.GetParameters().Length is int n && n > 0 && n < args.Length && x.GetParameters()[n - 1].ParameterType == typeof(string));
            // This is used only when no overload has exactly as many parameters as there are
            // words. For example, the words [Server, restarts, soon] against a one-string method
            // give k = 0, so the single argument is "Server restarts soon".
            if (m == null && text != null)
            {
                m = text;
                int k = m.GetParameters().Length - 1;
                args = args.Take(k).Append(string.Join(" ", args.Skip(k))).ToArray();
            }
            if (m == null) throw new ArgumentException("no method " + target + " with " + args.Length + " argument(s)");
            // Each word is converted to its parameter's type by Convert.
            object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            object result = m.Invoke(m.IsStatic ? null : c, values);
            // Invoking a coroutine method only creates its iterator, so it must be started on the
            // component. This assumes the component is a MonoBehaviour.
            if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
        }

        static object Convert(string text, System.Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text);
            // Only "true" or "1" give true; any other text gives false.
            if (type == typeof(bool)) return text == "true" || text == "1";
            // A comma list such as "1,2,3" becomes a List<int>. A non-number throws
            // FormatException.
            if (type == typeof(System.Collections.Generic.List<int>)) return text.Split(',').Select(int.Parse).ToList();
            return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static void Click(string target, TextWriter output)
        {
            object value;
            int dot = target.IndexOf('.');
            // With no dot, the target is an object path for GameObject.Find, and the Selectable on
            // that object is used.
            if (dot < 0)
            {
                GameObject go = GameObject.Find(target);
                if (go == null) throw new ArgumentException("no live object " + target);
                value = go.GetComponent<Selectable>();
            }
            else
            {
                Component c = Find(target.Substring(0, dot));
                string name = target.Substring(dot + 1);
                // An index of -1 means a plain field. "toggles[1]" reads element 1 of an array
                // field, and the cast throws if the field is not an array.
                int index = -1, bracket = name.IndexOf('[');
                if (bracket > 0)
                {
                    index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2));
                    name = name.Substring(0, bracket);
                }
                FieldInfo f = c.GetType().GetField(name, Members);
                if (f == null) throw new ArgumentException("no field " + target);
                value = index >= 0 ? ((Array)f.GetValue(c)).GetValue(index) : f.GetValue(c);
            }
            // The value must be both a Selectable and a click handler, which Button and Toggle
            // are.
            if (!(value is Selectable control) || !(value is UnityEngine.EventSystems.IPointerClickHandler click)) throw new ArgumentException(target + " is no Button or Toggle");
            // This only prints a notice; the click below is still delivered.
            if (!control.interactable || !control.gameObject.activeInHierarchy) output.WriteLine(target + " can't be clicked now");
            click.OnPointerClick(null);
        }

        static void Type(string target, string text, TextWriter output)
        {
            // The last dot splits off the field name, as in Call.
            int dot = target.LastIndexOf('.');
            Component c = Find(target.Substring(0, dot));
            FieldInfo f = c.GetType().GetField(target.Substring(dot + 1), Members);
            if (f == null) throw new ArgumentException("no field " + target);
            // An InputField gets its text and the end-edit event. Any other field is assigned the
            // raw text, and SetValue throws if the field is not a string.
            object value = f.GetValue(c);
            if (value is InputField input)
            {
                input.text = text;
                input.onEndEdit.Invoke(input.text); // the field loses focus: the edit ends
            }
            else f.SetValue(c, text);
        }

        static void Show(string typeName, TextWriter output)
        {
            Component c = Find(typeName);
            // Walks up the class chain with DeclaredOnly, because a derived type's GetFields does
            // not return private fields declared in its bases. The walk stops at MonoBehaviour, so
            // engine fields are left out.
            for (System.Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    // The "&& label" test uses Unity's object truth, so fields that are unassigned
                    // or destroyed print nothing.
                    string text = v is Text label && label ? label.text
                        : v is InputField input && input ? input.text
                        : v is Toggle toggle && toggle ? toggle.isOn.ToString()
                        : v is TMPro.TextMeshProUGUI tmp && tmp ? tmp.text : null;
                    if (text != null && !((Component)v).gameObject.activeInHierarchy) text += " (hidden)";
                    // For Text arrays, only shown labels are joined with " | ", and hidden ones
                    // are left out without a mark.
                    if (v is Text[] labels) text = string.Join(" | ", labels.Where(l => l && l.gameObject.activeInHierarchy).Select(l => l.text));
                    if (v is UnityEngine.Networking.SyncListBool || v is UnityEngine.Networking.SyncListInt) text = string.Join(",", ((System.Collections.IEnumerable)v).Cast<object>());
                    // Fields that match none of the cases above are not printed.
                    if (text != null) output.WriteLine(f.Name + ": " + text);
                }
            }
        }
    }
}
