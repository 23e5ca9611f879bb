using UnityEngine;

/// <summary>
/// Component with no behaviour; unlimited mana is handled in Statistics.
/// </summary>
public class UnlMana : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
