/// <summary>
/// This class is a general template using Generics.
/// To define a Singleton for a MonoBehaviour, write the following in your class definition:
/// public class YourClass : MySingleton<YourClass>
/// This is a simple way to make a MonoBehaviour Singleton that will be accessible throughout your code
/// </summary>
using UnityEngine;

/// <summary>
/// Instance finds an existing T in the scene, or creates one on a new object kept across scene
/// loads.
/// </summary>
public class MySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    private static object _lock = new object();

    public static T Instance
    {
        get
        {
            // Once the application is quitting, every later call returns null. An OnDestroy
            // running during shutdown therefore can't create a new object.
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With more than one T in the scene, the first one found is kept and returned.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }


                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }


    private static bool applicationIsQuitting = false;

    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
