/*
 * Syncs an object over Photon: the owner streams its position, rotation and dead flag, while each
 * remote copy becomes the ghost's observer, snaps to the received pose and settles the challenge
 * when the opponent dies.
 */
using UnityEngine;

public class NetworkMovement : Photon.MonoBehaviour {
	private Vector3 correctPlayerPos;
	private Quaternion correctPlayerRot;
	private bool isDead;
	void Start () 
	{
		if(!photonView.isMine){
			Ghost.instance.SetObserver(transform);
			Debug.Log("GHOST SET OBS : ");
		}
	}

	public void SetDead ()
	{
		isDead = true;
		Debug.Log("SetDead");
	}

	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		// The reads below must follow this write order.
		if (stream.isWriting) {
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(isDead);
		}else {
			
			correctPlayerPos = (Vector3) stream.ReceiveNext();
			correctPlayerRot = (Quaternion) stream.ReceiveNext();
			// Remote copies are shifted 4 units on x, so a received x of 10 is placed at 6.
			correctPlayerPos = new Vector3(correctPlayerPos.x - 4,correctPlayerPos.y,correctPlayerPos.z);
			
			// The flag is read before the && check, which keeps the stream aligned; a local car
			// with a lower z than the opponent calls BeatChallenge, otherwise Beating.
			if((bool)stream.ReceiveNext() && !GameManager.instance.isDead){
				Debug.Log("isDead Stream");
				Ghost.instance.KillGhost();
				if(GameManager.instance.playerCar.position.z < correctPlayerPos.z){
					GameManager.instance.BeatChallenge(correctPlayerPos.z);
				}else {
					GameManager.instance.Beating();
				}
				Destroy(GetComponent<NetworkMovement>());
				Debug.Log("EnemyDeathPoint : " + correctPlayerPos.z);
			}

		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!photonView.isMine) {
			transform.position = Vector3.Lerp (transform.position, correctPlayerPos, 1f);
			transform.rotation = Quaternion.Lerp (transform.rotation, correctPlayerRot, 1f);
		}
	}
}
