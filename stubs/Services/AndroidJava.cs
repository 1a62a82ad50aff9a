// Stand-in for the Android device and its Java plug-in (UnityEngine.AndroidJavaObject and
// AndroidJavaClass): every call is written to the log and answers the default value, so no app
// counts as installed.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("Android " + className + "." + methodName + "(" + string.Join(", ", args.Select(a => "" + a)) + ")");
            return default(T);
        }

        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
