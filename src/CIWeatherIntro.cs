/*
 * Plays a looping intro that walks the background and three season icons through summer, autumn
 * and winter, then moves to the main menu when the player picks one of two buttons. animateWeather
 * is a state machine that reschedules itself with Invoke. Each step sets CIUtilities' current
 * season and calls changeBackground, which dims the background, swaps the sprite at the darkest
 * point through changeBackgroundSprite, then brightens it again. enableNow and enableLater cancel
 * the loop, store the choice in PlayerPrefs, restore the season from the month and fade out before
 * changeScene runs.
 */
using UnityEngine;
using Zalretra.Utilities;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;

public class CIWeatherIntro : MonoBehaviour
{
	public AudioClip mClickSound;
	
	public UISprite mSeasonOne;
	public UISprite mSeasonTwo;
	public UISprite mSeasonThree;
	public UISprite mBackground;
	public UISprite mLocation;
	public UISprite mFillSprite;
	public UISprite mEmptySprite;
	/// <summary>
	/// Step for the next animateWeather call; each case sets the following step before it schedules
	/// itself again.
	/// </summary>
	private WeatherAnimStates mAnimState;
	
	private enum WeatherAnimStates
	{
		eAnimateBackground,
		eAnimateZero,
		eAnimateOne,
		eAnimateTwo,
		eAnimateThree,
		eMoveAll
	};

	private void animateWeather()
	{
		switch(mAnimState)
		{
			case WeatherAnimStates.eAnimateBackground:
				iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.46f, "time", 1.5, "onUpdate", "updateBackgroundAlpha"));
				mAnimState = WeatherAnimStates.eAnimateZero;
				Invoke("animateWeather", 1.5f);
				break;
			case WeatherAnimStates.eAnimateZero:
				changeBackground();
				// This is set after changeBackground, but that call still uses it: the sprite swap
				// reads the season only when its first tween ends 1.8 s later.
				CIUtilities.Instance().mCurrentSeason = CISeasons.eSummer;
				mAnimState = WeatherAnimStates.eAnimateOne;
				Invoke("animateWeather", 3f);
				break;
			case WeatherAnimStates.eAnimateOne:
				changeBackground();
				mSeasonOne.spriteName = "summer_fill_icon";
				// Fills the bar from empty to half over 1.2 s after a 0.8 s delay; eAnimateTwo
				// continues it from 0.5 to full.
				iTween.ValueTo(gameObject, iTween.Hash ("from", 0, "to", 0.5, "time", 1.2, "onUpdate", "updateFillBackground", "delay", 0.8f));
				iTween.PunchScale(mSeasonOne.gameObject, iTween.Hash("x", 0.2, "y", 0.2, "time", 0.8));
				mAnimState = WeatherAnimStates.eAnimateTwo;
				CIUtilities.Instance().mCurrentSeason = CISeasons.eAutumn;
				CIUtilities.PlaySound(mClickSound);
				Invoke("animateWeather", 3f);
				break;
			case WeatherAnimStates.eAnimateTwo:
				changeBackground();
				mSeasonTwo.spriteName = "autumn_fill_icon";
				iTween.ValueTo(gameObject, iTween.Hash ("from", 0.5, "to", 1.0, "time", 1.2, "onUpdate", "updateFillBackground", "delay", 0.8f));
				iTween.PunchScale(mSeasonTwo.gameObject, iTween.Hash("x", 0.2, "y", 0.2, "time", 0.8));
				mAnimState = WeatherAnimStates.eAnimateThree;
				CIUtilities.Instance().mCurrentSeason = CISeasons.eWinter;
				CIUtilities.PlaySound(mClickSound);
				Invoke("animateWeather", 3f);
				break;
			case WeatherAnimStates.eAnimateThree:
				iTween.PunchScale(mSeasonThree.gameObject, iTween.Hash("x", 0.2, "y", 0.2, "time", 0.8));
				mAnimState = WeatherAnimStates.eMoveAll;
				// There is no changeBackground call here, so the winter background stays until
				// eMoveAll, whose swap then picks up this summer value.
				CIUtilities.Instance().mCurrentSeason = CISeasons.eSummer;
				CIUtilities.PlaySound(mClickSound);
				Invoke("animateWeather", 2f);
				break;
			case WeatherAnimStates.eMoveAll:
				changeBackground();
				// Loops back to eAnimateOne, so the eAnimateBackground fade runs only once per
				// intro.
				mAnimState = WeatherAnimStates.eAnimateOne;
				iTween.PunchScale(mLocation.gameObject, iTween.Hash("x", 0.1, "y", 0.1, "time", 1.5f));
				CIUtilities.PlaySound(mClickSound);
				Invoke("animateWeather", 3f);
				ChangeFilling();
				break;
		}
	}
	
	private void ChangeFilling()
	{
		mFillSprite.fillAmount = 0.0f;
		mSeasonTwo.spriteName = "autumn_empty_icon";
		mSeasonOne.spriteName = "summer_empty_icon";
	}
	
	private void onUpdateComplete()
	{
		mSeasonOne.spriteName = "summer_empty_icon";
	}
	
	private void changeBackground()
	{
		UIWidget widget = mBackground.gameObject.GetComponent<UIWidget>();
		// The first tween dims from 120 to 50 between 0.6 s and 1.8 s and swaps the sprite when it
		// completes. The second starts exactly at 1.8 s and brightens back to 120, so the swap
		// falls at the darkest point.
		iTween.ValueTo(gameObject, iTween.Hash("delay", 0.6, "from", 120, "to", 50, "time", 1.2, "onUpdate", "updateBackground", "oncomplete", "changeBackgroundSprite", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("delay", 1.8, "from", 50, "to", 120, "time", 1.2, "onUpdate", "updateBackground"));
	}
	
	private void changeBackgroundSprite()
	{
		string _spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
		if (!mBackground.spriteName.Equals(_spriteName))
				mBackground.spriteName = _spriteName;
	}
	
	private void updateBackgroundAlpha(float inValue)
	{
		// Takes a value already on the 0 to 1 scale, so 0.46 gives a 46 percent grey with full
		// alpha.
		mBackground.color = new Color(inValue, inValue, inValue);
	}
	
	private void updateFillBackground(float inValue)
	{
		mFillSprite.fillAmount = inValue;
	}
	
	private void updateBackground(float inValue)
	{
		UIWidget widget = mBackground.gameObject.GetComponent<UIWidget>();
		// Tween values run on a 0 to 255 scale, so 120 becomes about 0.47 per channel.
		widget.color = new Color(inValue / 255f, inValue / 255f, inValue / 255f);
	}
	
	public void showWeatherIntro()
	{
		mAnimState = WeatherAnimStates.eAnimateBackground;
		animateWeather();
	}
		
	private void Start()
	{
		Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadLocationSceneAtlas(false);
		CIMainController.Instance().loadAllBackgroundAtlast();
		// Sets the current season's sprite before the loop starts, so the first fade begins from
		// that image.
		string _spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
		if (!mBackground.spriteName.Equals(_spriteName))
				mBackground.spriteName = _spriteName;
		showWeatherIntro();
	}
	
	public void enableNow()
	{	
		if(CIGamePlayer.Instance().isAnimating())
			return;
		
		CancelInvoke("animateWeather");
		// iTween.Stop with no arguments stops every running tween, so it has to run before the new
		// tweens below are created.
		iTween.Stop();
		PlayerPrefs.SetInt("weatherAlertShowed", 1);
		CIUtilities.PlaySound(mClickSound);
		// The season must come from the month before the fade completes, because
		// changeBackgroundSprite reads it at that point.
		CIUtilities.Instance().AssignSeasonFromMonth();
		
		UIWidget widget = mBackground.gameObject.GetComponent<UIWidget>();
		// The fade starts from the current grey (red channel times 255) so there is no jump. It
		// swaps the sprite at 50 and brightens to full white before changeScene runs. Meanwhile
		// this object's own widget alpha fades from 1 to 0 over the same 1.2 s.
		iTween.ValueTo(gameObject, iTween.Hash("from", (widget.color.r * 255f), "to", 50, "time", 0.6, "onUpdate", "updateBackground", "oncomplete", "changeBackgroundSprite", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("delay", 0.6, "from", 50, "to", 255, "time", 0.6, "onUpdate", "updateBackground", "oncomplete", "changeScene", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0.0f, "time", 1.2, "onUpdate", "dissolveWeather"));
	}
	
	public void enableLater()
	{	
		if(CIGamePlayer.Instance().isAnimating())
			return;
		
		iTween.Stop();
		CancelInvoke("animateWeather");
		// Same exit as enableNow, except it stores 0 instead of 1 under weatherAlertShowed.
		PlayerPrefs.SetInt("weatherAlertShowed", 0);
		CIUtilities.Instance().AssignSeasonFromMonth();
		CIUtilities.PlaySound(mClickSound);
		UIWidget widget = mBackground.gameObject.GetComponent<UIWidget>();
		iTween.ValueTo(gameObject, iTween.Hash("from", (widget.color.r * 255f), "to", 50, "time", 0.6, "onUpdate", "updateBackground", "oncomplete", "changeBackgroundSprite", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("delay", 0.6, "from", 50, "to", 255, "time", 0.6, "onUpdate", "updateBackground", "oncomplete", "changeScene", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0.0f, "time", 1.2, "onUpdate", "dissolveWeather"));
	}
	
	private void dissolveWeather(float inValue)
	{
		UIWidget widget = gameObject.GetComponent<UIWidget>();
		widget.alpha = inValue;
	}
	
	private void changeScene()
	{
		NGUITools.Broadcast("End");
		CIMainController.SwitchScene("CIMainMenu", false);
		Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadLocationSceneAtlas(true);
	}
}
