/*
 * Sets onGround while touching any Untagged object; an exit clears it, but OnCollisionStay sets it
 * again while another Untagged contact remains.
 */
using UnityEngine;

public class GroundDetect : MonoBehaviour {
	public bool onGround;
	
	void Start ()
	{
	}
	
	void OnCollisionEnter (Collision collision)
	{
		if (collision.transform.tag == "Untagged") {
			onGround = true;
		}
	}
	
	void OnCollisionStay (Collision collision)
	{
		if (collision.transform.tag == "Untagged") {
			onGround = true;
		}
	}
	
	void OnCollisionExit (Collision collision)
	{
		if (collision.transform.tag == "Untagged") {
			onGround = false;
		}
	
	}
}
