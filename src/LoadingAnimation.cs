/*
 * Animates a three-dot loading indicator that needs at least three child sprites. Each step resets
 * the previous dot to white, then tweens the current dot to red and to scale 1.5 over 0.5 seconds.
 * Finishing the color tween starts the next dot, and dot 3 leads back to dot 1. Finishing the
 * scale tween shrinks that dot to 0.5 over 0.25 seconds.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour {

	void Start () {
		playDot1();	
	}
	
	void playDot2 (){
		// Dot 1 is reset to white here because it was turned red in the previous step.
		gameObject.transform.GetChild(0).gameObject.GetComponent<UISprite>().color = Color.white;
		TweenColor twColor1 = TweenColor.Begin(gameObject.transform.GetChild(1).gameObject,0.5f,Color.red);
		TweenScale twScale  = TweenScale.Begin(gameObject.transform.GetChild(1).gameObject,0.5f,new Vector3(1.5f,1.5f,1.0f));
		
		// The color tween drives the cycle forward, while the scale tween only triggers the shrink
		// of the current dot.
		EventDelegate.Add(twColor1.onFinished, playDot3);
		EventDelegate.Add(twScale.onFinished, resizeDot2);
	}
	
	void playDot3 (){
		gameObject.transform.GetChild(1).gameObject.GetComponent<UISprite>().color = Color.white;
		
		TweenColor twColor1 = TweenColor.Begin(gameObject.transform.GetChild(2).gameObject,0.5f,Color.red);
		TweenScale twScale  = TweenScale.Begin(gameObject.transform.GetChild(2).gameObject,0.5f,new Vector3(1.5f,1.5f,1.0f));
		
		// Linking back to playDot1 closes the loop, so the animation runs for as long as the
		// object is active.
		EventDelegate.Add(twColor1.onFinished, playDot1);
		EventDelegate.Add(twScale.onFinished, resizeDot3);
	}
	
	void resizeDot1 (){
		// The shrink goes to half size, below the starting scale, so the dot that just peaked
		// stands out less than the others.
		TweenScale twScale  = TweenScale.Begin(gameObject.transform.GetChild(0).gameObject,0.25f,new Vector3(0.5f,0.5f,1.0f));
	}
	
	void resizeDot2 () {
		TweenScale twScale  = TweenScale.Begin(gameObject.transform.GetChild(1).gameObject,0.25f,new Vector3(0.5f,0.5f,1.0f));
	}
	
	void resizeDot3 () {
		TweenScale twScale  = TweenScale.Begin(gameObject.transform.GetChild(2).gameObject,0.25f,new Vector3(0.5f,0.5f,1.0f));
	}
	
	void playDot1 () {
		
		gameObject.transform.GetChild(2).gameObject.GetComponent<UISprite>().color = Color.white;
		
		TweenColor twColor1 = TweenColor.Begin(gameObject.transform.GetChild(0).gameObject,0.5f,Color.red);
		TweenScale twScale  = TweenScale.Begin(gameObject.transform.GetChild(0).gameObject,0.5f,new Vector3(1.5f,1.5f,1.0f));
			
		EventDelegate.Add(twColor1.onFinished, playDot2);
		EventDelegate.Add(twScale.onFinished, resizeDot1);
	}
}
