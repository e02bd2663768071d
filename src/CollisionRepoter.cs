/*
 * Forwards each 2D collision this object receives to receivedObject's OnCollisionEnter2D through
 * SendMessage.
 */
using UnityEngine;

public class CollisionRepoter : MonoBehaviour {
	public GameObject receivedObject;
	void OnCollisionEnter2D(Collision2D collision) {
		receivedObject.SendMessage("OnCollisionEnter2D", collision);
	}
}
