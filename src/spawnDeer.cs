using UnityEngine;
using System.Collections;

[System.Serializable]
public class spawnDeer : MonoBehaviour {

	public GameObject deer;

	public IEnumerator Start () {
		// Spawns the deer 20 units along x and 4 up from here, unrotated.
		GameObject deerPrefab = Instantiate (deer, transform.position + new Vector3 (20, 4, 0), Quaternion.Euler (0, 0, 0));
		yield return new WaitForSeconds(0.25f);
		// Goes to the deer and its children after the delay; objects without goLeft are skipped.
		deerPrefab.BroadcastMessage ("goLeft", SendMessageOptions.DontRequireReceiver);
	}
}
