/*
 * Receives two Photon RPCs: ClientReady tells GameManager the network is ready, and VehicleInfo
 * forwards a vehicle type to SetEnemyType.
 */
using UnityEngine;

public class GameNetworkManager : MonoBehaviour {
	public static bool isConnected = false;
	
	void Start ()
	{
	}
	
	[PunRPC]
	void ClientReady ()
	{
		Debug.Log ("Network Ready : " + PhotonNetwork.player.ID);
		GameManager.instance.NetworkReady();
	}
	
	[PunRPC]
	void VehicleInfo (int type)
	{
		Debug.Log ("SetEnemyType");
		GameManager.instance.SetEnemyType(type);
	}
}
