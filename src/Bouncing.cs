using UnityEngine;

namespace IDK {
	/// <summary>
	/// Moves a tutorial balloon up and down a little around the local position it starts at.
	/// ButtonController detaches it from a group button before the group is copied into a title.
	/// </summary>
	public class Bouncing : MonoBehaviour {

		private Vector3 start_position;
		// Use this for initialization
		void Start () {
			start_position = transform.localPosition;
		}
		
		// Update is called once per frame
		void Update () {
			transform.localPosition = start_position + new Vector3(0, 0.1f*Mathf.Sin(Time.time*5f), 0);
		}
	}
}
