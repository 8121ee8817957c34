/*
 * Turns per-car upgrade levels into physics settings on a Motorcycle_Controller. autoLoadUpgrade
 * reads the saved levels, while LoadUpgrades takes them as arguments. Both store the car and its
 * index before any Parse method runs. Each Parse method either maps its level linearly between
 * per-car minimum and maximum values, with level 15 reaching the maximum, or picks a material by
 * level.
 */
using UnityEngine;

public class UpgradeManager : MonoBehaviour
{
		
		public Motorcycle_Controller car;
		/// <summary>
		/// Read by the Parse methods to pick per-car ranges.
		/// </summary>
		int carIndex;
		
		/// <summary>
		/// Entry 16 is the front wheel material, and the rear wheel uses the entry at its wheel
		/// level, so at least 17 entries are needed.
		/// </summary>
		public PhysicMaterial[] physicMaterials;

		/// <summary>
		/// These fields keep their last values, so a carIndex with no branch reuses the previous
		/// car's range.
		/// </summary>
		float minTorque, maxTorque;
		float minVelocity, maxVelocity;
		
		float minLimit, maxLimit;
		
		void Start ()
		{
		}
		
		public void autoLoadUpgrade (Motorcycle_Controller theCar)
		{
				
				car = theCar;
				carIndex = car.carIdx;
				// Any exception while reading the saved levels falls back to level 10 in all five
				// slots.
				try {
						car.upgradesLevel = PlayerData.upgradeLevel [carIndex];
				} catch {
						Debug.Log ("DEBUG MODE ON");
						car.upgradesLevel = new int[]{10,10,10,10,10};
				}
				
				// The slot order is engine, suspension, wheel, wheel drive, gas.
				ParseEngine (car.upgradesLevel [0]);
				ParseSuspension (car.upgradesLevel [1]);
				ParseWheel (car.upgradesLevel [2]);
				ParseWheelDrive (car.upgradesLevel [3]);
				ParseGas(car.upgradesLevel[4]);
				
				AvailabilityCheck (carIndex);
		}
		
		/// <summary>
		/// Only car 6 is affected: Suspension6 is set to -1, and ParseSuspension skips that car.
		/// </summary>
		public void AvailabilityCheck (int idx)
		{
				if (idx == 6) {
						PlayerPrefs.SetInt ("Suspension" + idx, -1);
				}
		}
		
		/// <summary>
		/// Applies the given levels directly, without saved data or AvailabilityCheck.
		/// </summary>
		public void LoadUpgrades (Motorcycle_Controller theCar, int engine, int suspension, int wheel, int wheelDrive, int gas)
		{
				car = theCar;
				carIndex = car.carIdx;
				ParseEngine (engine);
				ParseSuspension (suspension);
				ParseWheel (wheel);
				ParseWheelDrive (wheelDrive);
				ParseGas (gas);
		}
		
		void ParseEngine (int level)
		{
				if (carIndex == 0) {
						minTorque = 90f;
						maxTorque = 375;
						minVelocity = 60;
						maxVelocity = 85;
				} else if (carIndex == 1) {
						minTorque = 200;
						maxTorque = 350;
						minVelocity = 57;
						maxVelocity = 84;
				} else if (carIndex == 2) {
						minTorque = 250;
						maxTorque = 500;
						minVelocity = 40;
						maxVelocity = 62;
				} else if (carIndex == 3) {
						minTorque = 300;
						maxTorque = 600;
						minVelocity = 50;
						maxVelocity = 47;
				} else if (carIndex == 4) {
						minTorque = 300;
						maxTorque = 500;
						minVelocity = 50;
						maxVelocity = 65;
				} else if (carIndex == 5) {
						minTorque = 170;
						maxTorque = 350;
						minVelocity = 65;
						maxVelocity = 90;
				} else if (carIndex == 6) {
						minTorque = 140;
						maxTorque = 220;
						minVelocity = 70;
						maxVelocity = 100;
				} else if (carIndex == 7) {
						minTorque = 200;
						maxTorque = 450;
						minVelocity = 65;
						maxVelocity = 85;
				} else if (carIndex == 8) {
						minTorque = 180;
						maxTorque = 350;
						minVelocity = 80;
						maxVelocity = 95;
				} else if (carIndex == 9) {
						minTorque = 300;
						maxTorque = 500;
						minVelocity = 50;
						maxVelocity = 70;
				} else if (carIndex == 10) {
						minTorque = 200;
						maxTorque = 350;
						minVelocity = 100;
						maxVelocity = 125;
				} else if (carIndex == 11) {
						minTorque = 180;
						maxTorque = 375;
						minVelocity = 85;
						maxVelocity = 105;
				} else if (carIndex == 12) {
						minTorque = 250;
						maxTorque = 450;
						minVelocity = 58;
						maxVelocity = 76;
				} else if (carIndex == 13) {
						minTorque = 300;
						maxTorque = 500;
						minVelocity = 45;
						maxVelocity = 65;
				}
				
				// For car 0 at level 10, the torque step is (375-90)/15 = 19, so driveTorque is 90
				// + 190 = 280; the velocity step of 25/15 gives about 76.7.
				float factorTorque = (maxTorque - minTorque) / 15f;
				car.driveTorque = minTorque + (level * factorTorque);
				
				float factorVelocity = (maxVelocity - minVelocity) / 15f;
				car.maxDriveWheelVelocity = minVelocity + (level * factorVelocity);
				
		}
		
		void ParseSuspension (int level)
		{
			// Car 6 keeps whatever fork limits its joints already have.
			if(carIndex == 6){
				return;
			}
				// JointLimits is a struct, so these are copies that must be assigned back to the
				// joints below to take effect.
				JointLimits limitFront = car.frontFork.GetComponent<HingeJoint> ().limits;
				JointLimits limitRear = car.rearFork.GetComponent<HingeJoint> ().limits;
				
				if (carIndex == 0) {
						minLimit = 15;
						maxLimit = 50;
				} else if (carIndex == 1) {
						minLimit = 15;
						maxLimit = 50;
				} else if (carIndex == 2) {
						minLimit = 15;
						maxLimit = 35;

						// Car 2 also has a middle fork, whose min limit mirrors the rear one with
						// the opposite sign.
						float middleFactor = (maxLimit - minLimit) / 15f;
						limitRear.min = minLimit + (level * middleFactor);

						JointLimits lmt = car.middleFork.GetComponent<HingeJoint> ().limits;
						lmt.min = -limitRear.min;
						car.middleFork.GetComponent<HingeJoint> ().limits = lmt;
				} else if (carIndex == 3) {
						minLimit = 10;
						maxLimit = 45;
				} else if (carIndex == 4) {
						minLimit = 15;
						maxLimit = 40;
				} else if (carIndex == 5) {
						minLimit = 15;
						maxLimit = 42;
				} else if (carIndex == 7) {
						minLimit = 3;
						maxLimit = 20;
				} else if (carIndex == 8) {
						minLimit = 10;
						maxLimit = 50;
				} else if (carIndex == 9) {
						minLimit = 10;
						maxLimit = 40;
				} else if (carIndex == 10) {
						minLimit = 10;
						maxLimit = 40;
				} else if (carIndex == 11) {
						minLimit = 20;
						maxLimit = 50;
				} else if (carIndex == 12) {
						minLimit = 5;
						maxLimit = 22;
				} else if (carIndex == 13) {
						minLimit = 5;
						maxLimit = 20;
				}
				
				// For car 0 at level 10, the step is 35/15 ≈ 2.33, so the rear min is about 38.3
				// and the front min about -38.3.
				float factor = (maxLimit - minLimit) / 15f;
				limitRear.min = minLimit + (level * factor);
				limitFront.min = -limitRear.min;
				
				// For car 2, the front fork takes the rear's sign instead.
				if (carIndex == 2) {
						limitFront.min = limitRear.min;
				}
				
				car.frontFork.GetComponent<HingeJoint> ().limits = limitFront;
				car.rearFork.GetComponent<HingeJoint> ().limits = limitRear;
				
		}
		
		void ParseWheel (int level)
		{
				
				// The wheel level is used directly as the material index.
				car.rearWheel.GetComponent<SphereCollider> ().material = physicMaterials [level];
		}
		
		void ParseWheelDrive (int level)
		{
			// Level 15 gives a front static friction of 8 and a mass of 12; level 0 gives 0 and 2.
			float factor = level / 15f;
			car.frontWheel.GetComponent<SphereCollider> ().material = physicMaterials [16];
			car.frontWheel.GetComponent<SphereCollider> ().material.staticFriction = 8f * factor;
			
			car.frontWheel.rigidbody.mass = 2f + 10f * factor;
		}
		
		void ParseGas (int level)
		{
				Debug.Log ("Parse Gas : " + level);
				// Level 0 gives 180, level 10 gives 260, and level 15 gives 300.
				float tankLimit = 180f + (120f * (level/15f));
				Debug.Log("Gas Tank : " + tankLimit);
				car.fuelTank = tankLimit;

		}

}
