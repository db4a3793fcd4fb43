using UnityEngine;

/// <summary>
/// Holds references to the two character objects.
/// </summary>
public class InitModel : MonoBehaviour {

    public GameObject BoyCharectar;
    public GameObject GirlCharecter;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
