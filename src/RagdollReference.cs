/*
 * Switches ragdoll and vehicle parts to physics: colliders become solid, their rigidbodies stop
 * being kinematic, and vehicle bodies are stopped, then given a 200 upward velocity change.
 */
using UnityEngine;

public class RagdollReference : MonoBehaviour {
	public Collider[] colliders;
	public Rigidbody[] vehicleRigidbodies;

	void Start () {
	}
	
	public void ActivateRagdoll (){
		foreach (Collider colie in colliders){
			colie.enabled = true;
			colie.isTrigger = false;
		}
	}
	
	public void ActivateRigidbody (){
		foreach (Collider colie in colliders){
			colie.rigidbody.isKinematic = false;
		}
	}
	
	public void ActivateVehicleRigidbody ()
	{
		foreach (Rigidbody rig in vehicleRigidbodies) {
			rig.isKinematic = false; 
			rig.velocity = Vector3.zero;

			rig.AddForce(0,200,0,ForceMode.VelocityChange);
		}
	}
}
