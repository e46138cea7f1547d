/*
 * Pulses a blue and a red lens flare in turn, ramping one from minBrightness up to maxBrightness
 * and back before handing over to the other. Start picks a random delay through a coroutine, and
 * Update only animates once that delay has set the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PoliceSiren : MonoBehaviour {
	[HideInInspector] public bool enable = true;
	private float distOn = 30;
	public float maxBrightness = 1;
	public float minBrightness = 1;
	public GameObject blueLight;
	public GameObject redLight;
	private AudioSource sirena;
	private LensFlare blueFlare;
	private LensFlare redFlare;
	private float deltaBrightness;
	private float blueBrightness;
	private float redBrightness;
	private bool blueOn;
	private bool lightUp;
	private float shaderTime;
	private bool shouldTurnOnLights;

	void Start () {
		deltaBrightness = 0.1f;
		// minBrightness is forced to 0 here, overriding any Inspector value, so each flare fades
		// fully out before the other begins.
		blueBrightness = redBrightness = minBrightness = 0;
		blueOn = true;
		lightUp = true;

		blueFlare = blueLight.GetComponent<LensFlare>();
		redFlare = redLight.GetComponent<LensFlare>();
		blueFlare.fadeSpeed = 10;
		redFlare.fadeSpeed = 10;
		StartCoroutine (WaitRandomAmountOfSeconds());
	}

	IEnumerator WaitRandomAmountOfSeconds(){
		
		yield return new WaitForSeconds (UnityEngine.Random.Range (0f, .6f));
		StopAllCoroutines ();
		// Until this is set, Update leaves both flares untouched.
		shouldTurnOnLights=true;
	}

	void Update () {


		if (shouldTurnOnLights) {
			if (blueOn) {
				if (lightUp) {
					if (blueBrightness < maxBrightness) {
						// Steps are per frame: with maxBrightness 1 and step 0.1, a rise takes
						// about ten frames, so pulse speed follows frame rate.
						blueBrightness += deltaBrightness;
					} else {
						lightUp = false;
					}
				} else {
					if (blueBrightness > minBrightness) {
						blueBrightness -= deltaBrightness;
					} else {
						lightUp = true;
						blueOn = false;
					}
				}
			} else {
				if (lightUp) {
					if (redBrightness < maxBrightness) {
						redBrightness += deltaBrightness;
					} else {
						lightUp = false;
					}
				} else {
					if (redBrightness > minBrightness) {
						redBrightness -= deltaBrightness;
					} else {
						lightUp = true;
						blueOn = true;
					}
				}				
			}

			blueFlare.brightness = blueBrightness;
			redFlare.brightness = redBrightness;
		}

	}
}
