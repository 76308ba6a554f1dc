// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): the phone's Java side
// (recorder, media player, vibrator, toasts) can't be had, so each call is written to the log with
// its arguments.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        readonly object[] constructorArgs;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            constructorArgs = args;
        }

        public void Call(string methodName, params object[] args) { Write(methodName, args); }

        public void CallStatic(string methodName, params object[] args) { Write(methodName, args); }

        void Write(string methodName, object[] args)
        {
            string shortName = className.Substring(className.LastIndexOf('.') + 1);
            string target = constructorArgs.Length > 0 ? "(" + Join(constructorArgs) + ")" : "";
            Engine.Log("android", shortName + target + "." + methodName + "(" + Join(args) + ")");
        }

        static string Join(object[] args)
        {
            return string.Join(", ", Array.ConvertAll(args, a => a is string ? "\"" + a + "\"" :
                (a is float ? ((float)a).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(a))));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
