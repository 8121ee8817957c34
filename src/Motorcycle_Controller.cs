using UnityEngine;

/// <summary>
/// A vehicle's parts and the values that the upgrades set. No driving physics here.
/// </summary>
public class Motorcycle_Controller : MonoBehaviour {
	public enum FORM_FACTOR { TWO_WHEEL, FOUR_WHEEL }

	public int carIdx;
	public FORM_FACTOR formFactor;
	public int[] upgradesLevel;

	public float driveTorque;
	public float maxDriveWheelVelocity;
	public float fuelTank;

	public Transform frontFork, rearFork, middleFork;
	public Transform frontWheel, rearWheel;
	public Animation driver;
	public Rigidbody body;
	public GroundDetect[] groundDetect;
}
