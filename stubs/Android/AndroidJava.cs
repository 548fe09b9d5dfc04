// Stand-in for the Java bridge (phone): records every call; objects keep what setters and putExtra give them; startActivity prints the intent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every call made through the bridge, as "class.method(args)".</summary>
        public static readonly List<string> Calls = new List<string>();

        static readonly Dictionary<string, object> statics = new Dictionary<string, object>();

        public readonly string className;
        public readonly string description;
        public readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            description = className + "(" + Join(args) + ")";
        }

        AndroidJavaObject(string className, string description)
        {
            this.className = className;
            this.description = description;
        }

        public override string ToString()
        {
            return description;
        }

        static string Join(object[] args)
        {
            return string.Join(", ", args.Select(a => a == null ? "null" : a.ToString()));
        }

        void Record(string method, object[] args)
        {
            Calls.Add(className + "." + method + "(" + Join(args) + ")");
        }

        public void Call(string method, params object[] args)
        {
            Record(method, args);
            if (method.StartsWith("set") && args.Length == 1)
                properties[method.Substring(3)] = args[0];
            else if (method == "putExtra" && args.Length == 2)
                extras.Add(new KeyValuePair<string, object>(args[0]?.ToString(), args[1]));
            else if (method == "startActivity" && args.Length == 1 && args[0] is AndroidJavaObject intent)
            {
                intent.properties.TryGetValue("Action", out object action);
                intent.properties.TryGetValue("Type", out object type);
                Debug.Log("Phone: startActivity action=" + action + " type=" + type + " extras: "
                    + string.Join(", ", intent.extras.Select(e => e.Key + "=" + e.Value)));
            }
        }

        /// <summary>Setters and putExtra return the object itself, as Java builders do.</summary>
        public T Call<T>(string method, params object[] args)
        {
            Call(method, args);
            return this is T self ? self : default;
        }

        /// <summary>A static method returns a new object described by the call (Uri.parse(s) is "parse(s)").</summary>
        public T CallStatic<T>(string method, params object[] args)
        {
            Record(method, args);
            object result = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(className, method + "(" + Join(args) + ")") : null;
            return result is T t ? t : default;
        }

        /// <summary>A static string field reads as its own name; an object field is one kept object per class and field.</summary>
        public T GetStatic<T>(string field)
        {
            string key = className + "." + field;
            if (!statics.TryGetValue(key, out object value))
            {
                if (typeof(T) == typeof(string))
                    value = field;
                else if (typeof(T) == typeof(AndroidJavaObject))
                    statics[key] = value = new AndroidJavaObject(key, key);
            }
            return value is T t ? t : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
