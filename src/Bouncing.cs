using UnityEngine;

namespace IDK {
	/// <summary>
	/// Marks a bouncing child of a group button; ButtonController detaches it before the group is
	/// copied into a title.
	/// </summary>
	public class Bouncing : MonoBehaviour {
	}
}
