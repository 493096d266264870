using UnityEngine;

/// <summary>
/// GameController moves this object's transform directly; the class itself holds no behaviour.
/// </summary>
public class CameraController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
