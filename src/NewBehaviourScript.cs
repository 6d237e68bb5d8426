using UnityEngine;

/// <summary>
/// Empty component; adding it has no effect.
/// </summary>
public class NewBehaviourScript : MonoBehaviour {
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
