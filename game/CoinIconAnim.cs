/*
 * Makes the attached coin icon pulse with an iTween punch scale at random intervals: first after a
 * whole number of seconds from 6 to 11, then every 15 to 24 seconds.
 */
using System.Collections;
using UnityEngine;

public class CoinIconAnim : MonoBehaviour {

	private float randomCounter;
	private Hashtable args;

	// Use this for initialization
	void Start () {
		randomCounter = Random.Range(6, 12);

		// Built once and reused for every punch: 0.35 on each axis over 1.5 seconds.
		args = new Hashtable();  
		args.Add("amount", Vector3.one * 0.35f);
		args.Add("time", 1.5f);
	}
	
	// Update is called once per frame
	void Update () {
		
		randomCounter -= Time.deltaTime;
		if (randomCounter <= 0)
		{
			iTween.PunchScale(gameObject, args);
			randomCounter = Random.Range(15, 25);
		}
	}
}
