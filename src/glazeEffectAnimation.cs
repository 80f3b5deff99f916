/*
 * animateGlaze sweeps this UISprite's fill from 0 to 1 over 0.4 seconds, then snaps it back to 0;
 * enabling the object also empties the fill, so it starts hidden.
 */
using UnityEngine;

public class glazeEffectAnimation : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {
        this.gameObject.GetComponent<UISprite>().fillAmount = 0.0f;
	}

    public void animateGlaze()
    {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.4, "onUpdate", "UpdateGlazeAnimAlpha", "oncomplete", "glazeAnimComplete", "oncompletetarget", this.gameObject));
    }

    private void UpdateGlazeAnimAlpha(float currentAlpha)
    {
        this.gameObject.GetComponent<UISprite>().fillAmount = currentAlpha;
    }

    private void glazeAnimComplete()
    {
        this.gameObject.GetComponent<UISprite>().fillAmount = 0.0f;
    }
}
