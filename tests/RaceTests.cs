/*
 * Checks ground contact, the ragdoll and the test-build timeout in World1. Contact drives a
 * collision on GroundDetect by tag and phase through the host.
 */
using UnityEngine;
using Xunit;

public class RaceTests
{
	static void Contact (string tag, string phase)
	{
		Host.Command (new[] { "collide", "GroundDetect", tag, phase });
	}

	[Fact]
	public void J21_UntaggedContactsSetOnGroundAndOneLeavingClearsIt ()
	{
		Game.Boot ();
		Engine.LoadScene ("World1");
		GroundDetect ground = Game.Find ("GroundDetect").GetComponent<GroundDetect> ();
		// A Finish contact does not count as ground, on enter or on exit.
		Contact ("Finish", "enter");
		Assert.False (ground.onGround);
		Contact ("Untagged", "enter");
		Contact ("Untagged", "enter");
		Contact ("Finish", "exit");
		Assert.True (ground.onGround);
		// Two untagged contacts entered, and one exit still clears onGround. A stay sets it again.
		Contact ("Untagged", "exit");
		Assert.False (ground.onGround);
		Contact ("Untagged", "stay");
		Assert.True (ground.onGround);
	}

	[Fact]
	public void J22_RagdollTurnsSolidAndDynamicAndVehiclePartsAreKickedUp ()
	{
		Game.Boot ();
		Engine.LoadScene ("World1");
		RagdollReference ragdoll = Game.Find ("PlayerBike").GetComponent<RagdollReference> ();
		// ActivateRagdoll makes every collider solid but keeps it kinematic. ActivateRigidbody
		// then releases the colliders.
		ragdoll.ActivateRagdoll ();
		Assert.All (ragdoll.colliders, c => Assert.True (c.enabled && !c.isTrigger && c.rigidbody.isKinematic));
		ragdoll.ActivateRigidbody ();
		Assert.All (ragdoll.colliders, c => Assert.False (c.rigidbody.isKinematic));
		ragdoll.ActivateVehicleRigidbody ();
		Assert.All (ragdoll.vehicleRigidbodies, r => Assert.True (!r.isKinematic && r.velocity == new Vector3 (0, 200, 0)));
	}

	[Fact]
	public void J23_TestBuildShowsTimeOutAfter600SecondsOtherBuildsDeactivateTheRoot ()
	{
		Game.Boot ();
		// The flag is read when the scene loads. Turning it off after the load in the second case
		// does not hide the root.
		Database.isTestBuild = false;
		Engine.LoadScene ("World1");
		Engine.Frame ();
		Assert.False (Game.Find ("TimeOutRoot").activeSelf);
		Game.Boot ();
		Database.isTestBuild = true;
		Engine.LoadScene ("World1");
		Engine.Frame ();
		Database.isTestBuild = false;
		Assert.True (Game.Find ("TimeOutRoot").activeSelf);
		// At 590 s the overlay is still hidden. By 601 s it is shown.
		Engine.Run (590);
		Assert.False (Game.Find ("TimeOutOverlay").activeSelf);
		Engine.Run (11);
		Assert.True (Game.Find ("TimeOutOverlay").activeSelf);
	}
}
