using UnityEngine;

/// <summary>
/// The rider's controls; the garage only switches them off.
/// </summary>
public class Player : MonoBehaviour {
}
