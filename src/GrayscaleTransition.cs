using UnityEngine;
using System.Collections;


public class GrayscaleTransition : MonoBehaviour {

	
	/// <summary>
	/// A coroutine the caller must start; it fades the grayscale over delay seconds, then sets
	/// enabled to onoff.
	/// </summary>
	public IEnumerator Transition(GrayscaleEffect grayscale, bool onoff, float delay, float strength){
		grayscale.enabled = true;
		
		float elapsedTime = 0.0f;
		
		float startStrength = grayscale.strength;
				
		while( elapsedTime < delay){
			elapsedTime += Time.deltaTime;

			float ratio = elapsedTime / delay;
			if(onoff){
				// Fading in ramps up from zero, not from the current strength. A delay of 0 skips
				// the loop and leaves strength unchanged.
				grayscale.strength = strength * ratio;
			}else{
				grayscale.strength = startStrength * (1 - ratio);
			}
			yield return null;
		}
	
		grayscale.enabled = onoff;
	}
}
