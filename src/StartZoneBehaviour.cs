using UnityEngine;

public class StartZoneBehaviour : MonoBehaviour {

	public GameObject boundsHolder;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
