using UnityEngine;
using System.Collections;

[System.Serializable]
public class tameAnimal : MonoBehaviour {

	public IEnumerator Start () {
		yield return new WaitForSeconds (0.5f);
		// Taming only works for the first half second, after which this collider stops triggering.
		GetComponent<Collider>().enabled = false;
	}

	public void OnTriggerEnter (Collider other) {
		// Tells whatever entered, and its children, that it was tamed.
		other.BroadcastMessage ("gotTamed", SendMessageOptions.DontRequireReceiver);
	}
}
