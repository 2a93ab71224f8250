/*
 * Instance caches the first T found by FindObjectOfType; when none exists it logs an error,
 * returns null and searches again on the next call.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;

	public static T Instance
	{
		get{
			if(instance == null){
				instance = (T)FindObjectOfType(typeof(T));

				if(instance == null){
					("Error: An instance of " + typeof(T) + " is needed in the scene," + "but there is none.").Log();
				}
			}
			return instance;
		}
	}
}
