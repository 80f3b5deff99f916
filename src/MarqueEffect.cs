/*
 * Scrolls a child label sideways inside its UIPanel, but only when the label is wider than the
 * panel. It can also fade the panel out and back in through iTween value updates.
 */
using UnityEngine;

public class MarqueEffect : MonoBehaviour {

	void Start () {
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		UILabel label = gameObject.transform.GetChild(0).GetComponent<UILabel>();
		TweenPosition tweenPosition = gameObject.transform.GetChild(0).GetComponent<TweenPosition>();
		
		float pos = tweenPosition.transform.localPosition.x;
		// The scroll runs from the current x to half the label width further left. For example, x
		// 0 with width 400 scrolls from 0 to -200.
		float from = pos - (label.width/2);
		float to = pos;
		
		if(label.width > panel.width)
		{
			tweenPosition.from.x = to;
			tweenPosition.to.x = from;
			
			tweenPosition.enabled = true;

		}
		else
		{
		    // A label that fits inside the panel stays still.
		    tweenPosition.enabled = false;
		}
		
	}
	
	public void FadeEffect()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 1,"to", 0f,"time", 2,"onUpdate", "changeAlphaValue"));
		
		// The fade-in waits 2 seconds, so it starts just as the 2-second fade-out ends and the
		// alpha goes from 1 to 0 and back to 1.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0,"to", 1f,"time", 2,"delay", 2,"onUpdate", "changeAlphaValue"));	
	}

    void changeAlphaValue(float alpha)
    {
        gameObject.GetComponent<UIPanel>().alpha = alpha;
    }
}
