using UnityEngine;

namespace Ire
{
/// <summary>
/// Generic base class for singleton objects. Derives from MonoBehaviour.
/// </summary>
/// <typeparam name="T">The type of the derived class.</typeparam>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{	
	/// <summary>
	/// Gets the instance of the singleton class.
	/// </summary>
	/// <value>The instance.</value>
	
	protected static T instance = null;

    public static T Instance
    {
        get
        {
            // A destroyed Unity object compares equal to null, so the instance is looked up again
            // or recreated. The static field is separate for each T.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;

                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).ToString());
                    instance = go.AddComponent<T>();
                }
            }
			
            return instance;
        }
    }	
}
}
