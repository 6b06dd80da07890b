/*
 * Fades the source volume as the player moves upward above maxVerticalDistance, and raises it back
 * toward startingVolume as the player moves downward below it. The rate is half of deltaTime, so
 * going from 0.713 to 0 takes about 1.4 seconds of movement.
 */
using UnityEngine;

public class PhonographController : MonoBehaviour {

	private GameObject player;
	private AudioSource audioSource;
	private float lastPosition;
	private float currentPosition;
	public float maxVerticalDistance = -2.8f;
	public float startingVolume = 0.713f;

	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player");
		audioSource = GetComponent<AudioSource>();
		lastPosition =  player.transform.position.y;
	}
	
	void Update () {
		currentPosition = player.transform.position.y;
		if (currentPosition > lastPosition) {
			if (player.transform.position.y > maxVerticalDistance && audioSource.volume > 0) {
				audioSource.volume -= (Time.deltaTime/2);
			}
		}
		if (currentPosition < lastPosition) {
			if (player.transform.position.y < maxVerticalDistance && audioSource.volume < startingVolume) {
				audioSource.volume += (Time.deltaTime/2);
			}
		}
		lastPosition = currentPosition;
	}

}
