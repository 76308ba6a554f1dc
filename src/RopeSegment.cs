/*
 * Forwards trigger enters and exits by objects tagged Player as OnEnterRope and OnExitRope
 * messages carrying this segment, which PlayerControl uses to attach and detach.
 */
using UnityEngine;

public class RopeSegment : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.tag == "Player") {
			other.gameObject.SendMessage ("OnEnterRope", this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.tag == "Player") {
			other.gameObject.SendMessage ("OnExitRope", this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
