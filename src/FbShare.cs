using UnityEngine;

/// <summary>
/// Holds a share image, title and description set in the inspector.
/// </summary>
public class FbShare : MonoBehaviour {

    public Sprite image;
    public string title;
    public string description;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
