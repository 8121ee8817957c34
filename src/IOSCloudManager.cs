/*
 * Creates a single IOSCloudManager on a new GameObject the first time instance is read; it holds
 * an isLoaded flag and a private lastData value.
 */
using UnityEngine;

public class IOSCloudManager : MonoBehaviour
{
#region Singleton
	
	private static IOSCloudManager _instance = null;

	public static IOSCloudManager instance {
			get {
					if (_instance == null) {
							GameObject managerObject = new GameObject ("IOSCloudManager");
							_instance = managerObject.AddComponent<IOSCloudManager> ();
					}
					return _instance;
			}
	}
#endregion

	public bool isLoaded;
	private int lastData;

	void Awake ()
	{

	}

	void Start() 
	{
	}
}
