/*
 * Plays the Photon multiplayer flows against a scripted room and peer, using host commands for the
 * typing, buttons and peer messages. Online boots to the mode phase and connects. InRace also
 * opens a room for level 0 and joins it through the multiplayer mode. Race reloads World1 with the
 * player at a given z and an empty log, so each case counts only its own lines.
 */
using UnityEngine;
using Xunit;

public class NetworkTests
{
	static void Online ()
	{
		Game.Boot ();
		Game.ToGarage ();
		for (int i = 0; i < 3; i++)
			Game.Click ("NextBt");
		Game.Click ("ConnectBt");
		Engine.Frame ();
	}

	static void InRace ()
	{
		Online ();
		PhotonCloud.OpenRoomForLevel (0);
		Game.Click ("ModeMultiplayer");
		Engine.Run (0.2f);
	}

	static void NamedRoom (string name)
	{
		// Types the room name and presses Create/Join, then runs 0.1 s so the join and any level
		// load can finish.
		Host.Command (new[] { "type", name });
		Host.Command (new[] { "button", "Create/Join" });
		Engine.Run (0.1f);
	}

	static void OpponentPose (string z, string dead)
	{
		// Sends the opponent's pose: x 10, y 1, the given z, and whether it is dead.
		Host.Command (new[] { "peer", "pose", "10", "1", z, dead });
	}

	[Fact]
	public void J19_ConnectThenRoomsLoadTheirLevelAndDisconnectGoesOffline ()
	{
		Online ();
		Assert.Equal ("Online", Game.Text ("NetworkStatus"));
		Game.Click ("ModePvp");
		NamedRoom ("");
		Assert.True (Game.Logged ("Name the Room!"));
		// The room "bad" exists for level 9: the join is logged, yet the client is left with no
		// room.
		PhotonCloud.OpenRoomForLevel (9, "bad");
		NamedRoom ("bad");
		Assert.True (Game.Logged ("Photon: in room bad as player 2 of 2"));
		Assert.Null (PhotonNetwork.room);
		PhotonCloud.OpenRoomForLevel (2, "room1");
		NamedRoom ("room1");
		Assert.Equal ("World3", Application.loadedLevelName);
		Assert.Equal (2, PhotonNetwork.playerList.Length);
		Online ();
		// The open room is for level 1, while the selected level stays at 0. The checks expect
		// this client to be master of a new room with L 0 that loads World1.
		PhotonCloud.OpenRoomForLevel (1);
		Game.Click ("ModeMultiplayer");
		Engine.Run (0.2f);
		Assert.Equal ("World1", Application.loadedLevelName);
		Assert.True (PhotonNetwork.isMasterClient);
		Assert.Equal (0, PhotonNetwork.room.customProperties ["L"]);
		Online ();
		Game.Click ("ModeSingle");
		Engine.Run (0.2f);
		Engine.LoadScene ("Garage");
		Engine.Frame ();
		Assert.Equal ("Offline", Game.Text ("NetworkStatus"));
	}

	[Fact]
	public void J20_OpponentReachesTheRaceAndGhostAndOwnPoseAndDeathAreSent ()
	{
		InRace ();
		Host.Command (new[] { "peer", "rpc", "ClientReady" });
		Host.Command (new[] { "peer", "rpc", "VehicleInfo", "5" });
		Assert.True (GameManager.instance.networkReady);
		Assert.Equal (5, GameManager.instance.enemyType);
		Transform player = Game.Find ("PlayerBike").transform;
		player.position = new Vector3 (1, 2, 3);
		player.GetComponent<NetworkMovement> ().SetDead ();
		Engine.Run (0.1f);
		// The sent line holds the player's position, its identity rotation and the dead flag.
		Assert.True (Game.Logged ("Photon: sent (1.0, 2.0, 3.0), (0.0, 0.0, 0.0, 1.0), True"));
		OpponentPose ("20", "false");
		// The ghost lands at x 6 from a sent x of 10, with y and z kept.
		Assert.Equal (new Vector3 (6, 1, 20), Ghost.instance.transform.position);
		OpponentPose ("40", "true");
		// The death is sent twice but the challenge is logged once, and the ghost is hidden.
		OpponentPose ("40", "true");
		Assert.False (Ghost.instance.gameObject.activeSelf);
		Assert.Equal (1, Game.Count ("Beat Challenge : 40"));
	}

	static void Race (float playerZ)
	{
		Engine.LoadScene ("World1");
		Engine.Frame ();
		Game.Find ("PlayerBike").transform.position = new Vector3 (0, 0, playerZ);
		Engine.log.Clear ();
	}

	[Fact]
	public void NetworkMovement_BehindOpponentsDeathIsAChallengeAtOrPastIsBeating_Once ()
	{
		InRace ();
		// At 30 and 31 the player is at or past the opponent's death point, which counts as
		// Beating. At 29.5 the player is behind, which counts as a challenge. Each result is
		// logged once across two death messages.
		foreach (float z in new[] { 30f, 31f, 29.5f }) {
			Race (z);
			OpponentPose ("30", "true");
			OpponentPose ("30", "true");
			Assert.Equal (z < 30 ? 1 : 0, Game.Count ("Beat Challenge : 30"));
			Assert.Equal (z < 30 ? 0 : 1, Game.Count ("Beating"));
		}
		// After the 29.5 case, moving past 30 and running one frame logs Beating.
		Game.Find ("PlayerBike").transform.position = new Vector3 (0, 0, 30.5f);
		Engine.Frame ();
		Assert.Equal (1, Game.Count ("Beating"));
		Race (0);
		// When the player is dead, an opponent's death logs neither line.
		GameManager.instance.isDead = true;
		OpponentPose ("30", "true");
		Assert.False (Game.Logged ("Beating") || Game.Logged ("Beat Challenge : 30"));
	}
}
