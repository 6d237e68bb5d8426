/*
 * Sets two rotator groups spinning in opposite directions at one speed and switches a fog object
 * on or off.
 */
using UnityEngine;

public class PendulumController : MonoBehaviour {
	public Fungus.Rotator[] Clockwise;
	public Fungus.Rotator[] СounterСlockwise;
	public GameObject Fog;

	public void SetSpeed(float speed)
	{
		foreach (var item in Clockwise) 
		{
			// The speed is negated here, so a speed of 2 gives -2 here and +2 in the loop below.
			item.Speed = - speed;
		}

		foreach (var item in СounterСlockwise) 
		{
			item.Speed = + speed;
		}
	}

	public void ActiveFog(bool value)
	{
		Fog.SetActive(value);
	}
}
