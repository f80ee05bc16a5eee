// The host: builds the scene, then runs frames and feeds it what standard input says, a line at a
// time, until input ends. Each line runs at least one frame.
//   G, H, Z ...             press that key for one frame
//   click NAME              click the first shown button of that name
//   wait SECONDS            run the game that long
//   send OBJECT METHOD [ARG] call that public method on the object's scripts, as SendMessage does;
//                           ARG is a number, true/false, an enum value's name or an object's name
//   look NAME               print an object (a name, or a path from a root object), its scripts'
//                           public fields and its animator
//   put NAME X Y Z [YAW]    set an object's world position and yaw, as input, animation or physics would
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        SceneBuilder.Build();
        EngineLoop.RunFrame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("[host] " + (e.InnerException ?? e).Message);
            }
        }
    }

    public static void Run(string[] words)
    {
        if (words[0] == "wait" && words.Length == 2)
        {
            EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        }
        else if (words[0] == "click" && words.Length == 2)
        {
            var button = EngineLoop.Objects.FirstOrDefault(o => o.name == words[1] && o.activeInHierarchy && o.GetComponent<Button>() != null);
            if (button == null) Console.WriteLine("[host] no shown button " + words[1]);
            else button.GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrame();
        }
        else if (words[0] == "send" && words.Length >= 3)
        {
            Send(GameObject.Find(words[1]) ?? throw new ArgumentException("no object " + words[1]), words[2], words.Skip(3).ToArray());
            EngineLoop.RunFrame();
        }
        else if (words[0] == "look" && words.Length == 2)
        {
            Look(Named(words[1]));
            EngineLoop.RunFrame();
        }
        else if (words[0] == "put" && (words.Length == 5 || words.Length == 6))
        {
            Transform t = Named(words[1]).transform;
            float[] v = words.Skip(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            t.position = new Vector3(v[0], v[1], v[2]);
            if (v.Length == 4) t.eulerAngles = new Vector3(t.eulerAngles.x, v[3], t.eulerAngles.z);
            EngineLoop.RunFrame();
        }
        else if (Enum.TryParse(words[0], out KeyCode key) && words.Length == 1)
        {
            EngineLoop.Press(key);
            EngineLoop.RunFrame();
            EngineLoop.Release(key);
            EngineLoop.RunFrame();
        }
        else
        {
            Console.WriteLine("[host] unknown input: " + string.Join(" ", words));
            EngineLoop.RunFrame();
        }
    }

    /// <summary>The first object of the scene, shown or hidden, with that name or path.</summary>
    public static GameObject Named(string name) =>
        EngineLoop.Objects.FirstOrDefault(o => o.name == name || EngineLoop.Path(o.transform) == name) ?? throw new ArgumentException("no object " + name);

    /// <summary>Prints where the object is, its scripts' public fields of plain value and its animator.</summary>
    static void Look(GameObject o)
    {
        Transform t = o.transform;
        Console.WriteLine("[look] " + EngineLoop.Path(t) + " at " + t.position + ", turned " + t.eulerAngles + ", parent "
            + (t.parent == null ? "none" : EngineLoop.Path(t.parent)) + (o.activeInHierarchy ? ", shown" : ", hidden"));
        foreach (var script in o.GetComponents<MonoBehaviour>())
            foreach (var f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType.IsPrimitive
                || f.FieldType.IsEnum || f.FieldType == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
            {
                object value = f.GetValue(script);
                Console.WriteLine("[look]   " + script.GetType().Name + "." + f.Name + " " + (value is UnityEngine.Object u && u != null ? u.name : value ?? "None"));
            }
        var animator = o.GetComponent<Animator>();
        if (animator != null) foreach (string line in animator.Describe()) Console.WriteLine("[look]   Animator " + line);
    }

    /// <summary>Calls every public method of that name, on every script of the object, whose
    /// parameters the arguments fit; number parameters are tried before enum ones.</summary>
    static void Send(GameObject target, string method, string[] args)
    {
        bool called = false;
        foreach (var script in target.GetComponents<MonoBehaviour>())
        {
            foreach (var m in script.GetType().GetMethods().Where(m => m.Name == method).OrderBy(m => m.GetParameters().Any(p => p.ParameterType.IsEnum)))
            {
                var parameters = m.GetParameters();
                if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.IsOptional)) continue;
                object[] values = new object[parameters.Length];
                bool fits = true;
                for (int i = 0; i < parameters.Length && fits; i++)
                {
                    values[i] = parameters[i].DefaultValue;
                    if (i < args.Length) fits = TryConvert(args[i], parameters[i].ParameterType, out values[i]);
                }
                if (!fits) continue;
                m.Invoke(script, values);
                called = true;
                break;
            }
        }
        if (!called) Console.WriteLine("[host] " + target.name + " has no " + method + " for " + string.Join(" ", args));
    }

    static bool TryConvert(string text, Type type, out object value)
    {
        value = null;
        if (type.IsEnum) return Enum.TryParse(type, text, out value);
        if (typeof(Component).IsAssignableFrom(type)) return (value = GameObject.Find(text)?.GetComponent(type)) != null;
        try { value = Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture); return true; }
        catch (Exception) { return false; }
    }
}
