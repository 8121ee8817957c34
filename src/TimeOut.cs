/*
 * In test builds only, shows the timeOut object after 600 real seconds since startup; in other
 * builds the whole root is deactivated.
 */
using UnityEngine;

public class TimeOut : MonoBehaviour {
	public GameObject timeOut;
	
	void Start ()
	{
		DontDestroyOnLoad(transform.parent.gameObject);
		timeOut.SetActive(false);
		if(!Database.isTestBuild)
			transform.root.gameObject.SetActive(false);
	}
	
	void Update ()
	{
		if(Time.realtimeSinceStartup > 600){
			timeOut.SetActive(true);
		}
	}
}
