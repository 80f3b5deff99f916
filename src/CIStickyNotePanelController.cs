/*
 * Fades a trivia sticky-note panel in over half a second each time it is enabled. On disable it
 * hides the panel and marks the sticky object it was opened for as disabled.
 */
using UnityEngine;
using Zalretra.ResolutionSwitchController;
using LocalizationManager = Zalretra.LocalizationManager;

public class CIStickyNotePanelController : MonoBehaviour
{
	public UILabel mTriviaLabel;
	private GameObject mObject;
	bool animateCloseTween = false;
	float tweenRunningTime;
	float tweenPercentage;

	/// <summary>
	/// Keeps obj so that OnDisable can stop its tween and swap its sprite; val is a localization
	/// key.
	/// </summary>
	public void setTrivialabel(string val, GameObject obj)
	{
		mObject = obj;
		mTriviaLabel.text = LocalizationManager.CILocalizationManager.Instance().Get(val);
	}

	void OnEnable()
	{
		animateCloseTween = false;
		CIResolutionSwitchController.SharedInstance().loadTutorialsAtlas(false);
		gameObject.GetComponent<UIWidget>().alpha = 0f;
		fadeInPanel();
	}
	
	public void OnDisable()
	{
		gameObject.GetComponent<UIWidget>().alpha = 0f;
		if(mObject != null)
		{
			iTween.Stop(mObject);
			UISprite stickyBgSprite = mObject.transform.GetChild(0).transform.GetComponent<UISprite>();
			mObject.transform.GetChild(0).transform.GetComponent<UIButton>().normalSprite = "sticky_disabled";
			stickyBgSprite.spriteName = "sticky_disabled";
		}
	}
	
	/// <summary>
	/// Alpha is applied before the percentage advances, so it trails by one frame: after 0.25 s the
	/// value is 0.5. The fade stops once the value reaches 1 or more.
	/// </summary>
	public void Update()
	{
		if (animateCloseTween)
		{
			ApplyAlpha ();
			UpdatePercentage ();
		}
	}

	void UpdatePercentage ()
	{
		tweenRunningTime += Time.deltaTime;
		tweenPercentage = tweenRunningTime / 0.5f;
	}

	void ApplyAlpha () 
	{
		gameObject.GetComponent<UIWidget>().alpha = tweenPercentage;
		if (tweenPercentage >= 1.0f)
		{
			gameObject.GetComponent<UIWidget>().alpha = tweenPercentage;
			animateCloseTween = false;
		}
	}

	void fadeInPanel()
	{
		animateCloseTween = true;
		tweenRunningTime = 0f;
		tweenPercentage = 0f;
	}
	
	void changeAlpha(float val)
	{
		gameObject.GetComponent<UIWidget>().alpha = val;
	}
	
	void animationCompleted()
	{
		
	}
}
