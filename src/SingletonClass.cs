/*
 * Static lookups for a MonoBehaviour type T: Instance searches the scene again whenever the cached
 * object is null or destroyed, while ListInstance keeps the first array found, even an empty one.
 */
using UnityEngine;
public class SingletonClass<T>:MonoBehaviour where T:MonoBehaviour{
	
	protected static T instance;
    protected static T[] listInstance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
            }
            return instance;
        }
    }
    public static T[] ListInstance
    {
        get
        {
            if (listInstance == null)
            {
                listInstance = (T[])FindObjectsOfType(typeof(T));
            }
            return listInstance;
        }
    }

}
