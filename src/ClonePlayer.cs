/*
 * When a Player-tagged collider touches it, spawns countClones copies of that player in the same
 * place, raises the manager's player count, then disables itself for timeWorkAgain seconds while
 * showing its active sprite.
 */
using UnityEngine;
using System.Collections;

public class ClonePlayer : MonoBehaviour {

	public GameObject passive;
	public GameObject active;

	public float timeWorkAgain = 10;
	public int countClones = 1;

	/// <summary>
	/// Blocks re-triggering until StartWorkAgain finishes its wait.
	/// </summary>
	bool canUse = true;

	AudioSource clonePlayerAudioSource;

	// Use this for initialization
	void Start () {
		clonePlayerAudioSource = GetComponent<AudioSource>();
		passive.SetActive (true);
		active.SetActive(false);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("Player") && canUse) {
			clonePlayerAudioSource.PlayOneShot (clonePlayerAudioSource.clip);
			for (int i = 0; i < countClones; i++) {
				GameObject playerClone = Instantiate (other.gameObject);
				// Passing false keeps the clone's local transform, and the next line then matches
				// the original's local position under the same parent.
				playerClone.transform.SetParent (other.transform.parent, false);
				playerClone.transform.localPosition = other.transform.localPosition;
				// Clones respawn at the same checkpoint as the ball they came from.
				playerClone.GetComponent<PlayerController>().checkpointPos = other.GetComponent<PlayerController>().checkpointPos;
				GameplayManager.Instance.totalPlayerOnField++;
			}
			passive.SetActive (false);
			active.SetActive (true);
			StartCoroutine (StartWorkAgain ());
			canUse = false;
		}
	}

	IEnumerator StartWorkAgain()
	{
		yield return new WaitForSeconds (timeWorkAgain);
		canUse = true;
		passive.SetActive (true);
		active.SetActive (false);
	}

}
