/*
 * Checks how upgrade levels set a bike's physics, using the values that UpgradeManager writes to
 * the controller, its wheels and its fork joints. Min reads a fork's hinge lower limit.
 */
using UnityEngine;
using Xunit;

public class UpgradeTests
{
	static float Min (Transform fork)
	{
		return fork.GetComponent<HingeJoint> ().limits.min;
	}

	[Fact]
	public void J8_UpgradeLevelsSetTheBikesPhysics ()
	{
		Game.Boot ();
		Game.ToGarage ();
		UpgradeManager upgrades = Game.Find ("GarageManager").GetComponent<UpgradeManager> ();
		Motorcycle_Controller car = GarageManager.instance.vehicle;
		// Levels in the order engine, suspension, wheel, wheel drive, gas.
		upgrades.LoadUpgrades (car, 10, 15, 3, 15, 5);
		Assert.Equal (280f, car.driveTorque, 3);
		// Engine level 10 of 15 adds 10 × 25 / 15 ≈ 16.67 to 60. At level 15 the full 25 gives 85.
		Assert.Equal (60f + 10 * 25f / 15f, car.maxDriveWheelVelocity, 3);
		Assert.Equal (50f, Min (car.rearFork), 3);
		Assert.Equal (-50f, Min (car.frontFork), 3);
		Assert.Same (upgrades.physicMaterials [3], car.rearWheel.GetComponent<SphereCollider> ().material);
		Assert.Same (upgrades.physicMaterials [16], car.frontWheel.GetComponent<SphereCollider> ().material);
		Assert.Equal (8f, upgrades.physicMaterials [16].staticFriction, 3);
		Assert.Equal (12f, car.frontWheel.rigidbody.mass, 3);
		// Gas 5 gives 220 and gas 15 gives 300, a rise of 8 per level. Torque goes from 280 at
		// engine 10 to 375 at engine 15.
		Assert.Equal (220f, car.fuelTank, 3);
		PlayerData.upgradeLevel [0] = new[] { 15, 0, 15, 0, 15 };
		upgrades.autoLoadUpgrade (car);
		Assert.Equal (375f, car.driveTorque, 3);
		Assert.Equal (85f, car.maxDriveWheelVelocity, 3);
		Assert.Same (upgrades.physicMaterials [15], car.rearWheel.GetComponent<SphereCollider> ().material);
		Assert.Equal (2f, car.frontWheel.rigidbody.mass, 3);
		Assert.Equal (300f, car.fuelTank, 3);
		// With no upgrade data every part falls back to 10. LoadLocalData restores the static
		// afterwards for other code.
		PlayerData.upgradeLevel = null;
		upgrades.autoLoadUpgrade (car);
		Assert.Equal (new[] { 10, 10, 10, 10, 10 }, car.upgradesLevel);
		PlayerData.LoadLocalData ();
	}

	[Fact]
	public void PerBikeFiguresWithBike2ForksAndBike6WithoutSuspension ()
	{
		Game.Boot ();
		PlayerPrefs.SetInt ("Suspension2", 15);
		PlayerPrefs.SetInt ("Engine3", 15);
		PlayerPrefs.SetInt ("Engine6", 15);
		Game.ToGarage ();
		Game.Click ("Car2");
		Motorcycle_Controller car = GarageManager.instance.vehicle;
		// Bike 2 has a middle fork. At suspension 15 its limit is −35, and the rear and front
		// limits are 35.
		Assert.Equal (250f, car.driveTorque, 3);
		Assert.Equal (35f, Min (car.rearFork), 3);
		Assert.Equal (35f, Min (car.frontFork), 3);
		Assert.Equal (-35f, Min (car.middleFork), 3);
		Game.Click ("Car3");
		Assert.Equal (47f, GarageManager.instance.vehicle.maxDriveWheelVelocity, 3);
		Game.Click ("Car6");
		car = GarageManager.instance.vehicle;
		Assert.Equal (220f, car.driveTorque, 3);
		Assert.Equal (100f, car.maxDriveWheelVelocity, 3);
		// Bike 6 has no suspension: its rear fork is at 0, its Suspension6 pref is −1 and Mask1 is
		// shown.
		Assert.Equal (0f, Min (car.rearFork));
		Assert.Equal (-1, PlayerPrefs.GetInt ("Suspension6"));
		Assert.True (Game.Find ("Mask1").activeSelf);
	}
}
