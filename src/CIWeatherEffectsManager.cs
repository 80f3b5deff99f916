/*
 * Toggles one of five scene objects to show a weather effect, and records the active one in
 * mIsShowingEffect so the next start can switch the previous one off first. startEffect acts only
 * when the show_weather_effects game setting converts to true. startARandomEffect picks an effect
 * from the current season and goes through startEffect. stopEffect deactivates the object that
 * matches the value it is given.
 */
using UnityEngine;
using Zalretra.Utilities;

public class CIWeatherEffectsManager : MonoBehaviour
{
	public static CIWeatherEffectsManager Instance;
	
	public GameObject mRainEffect;
	public GameObject mDrizzleEffect;
	public GameObject mSnowEffect;
	public GameObject mAutumnLeaves;
	public GameObject mNightStars;
	
	/// <summary>
	/// Holds eNone right after stopEffect runs; otherwise it holds the last effect passed to a
	/// startEffect call that passed the settings check.
	/// </summary>
	public CIWeatherEffects mIsShowingEffect;
	
	public enum CIWeatherEffects
	{
		eNone,
		eRain,
		eDrizzle,
		eSnow,
		eAutomnLeaves,
		eNightStars
	};
	
	private void Awake()
	{
		if (Instance != null) 
		{
		}
		
		Instance = this;	
	}
	
	public void startEffect(CIWeatherEffects inEffect)
	{
		bool _shouldShowWeatherEffects = false;
		_shouldShowWeatherEffects = System.Convert.ToBoolean(Zalretra.GameEngine.CIGameEngine.Instance().mGameSettings["show_weather_effects"]);
		
		// When the setting is false nothing changes, so any effect already on screen stays
		// visible.
		if (_shouldShowWeatherEffects)
		{
			// The stop has to come before the assignment below, because stopEffect resets
			// mIsShowingEffect to eNone.
			stopEffect(mIsShowingEffect);
			mIsShowingEffect = inEffect;
			switch (inEffect) 
			{ 
				case CIWeatherEffects.eRain:
					mRainEffect.SetActive(true);
				break;
				
				case CIWeatherEffects.eDrizzle:
					mDrizzleEffect.SetActive(true);
				break;
				
				case CIWeatherEffects.eSnow:
					mSnowEffect.SetActive(true);
				break;
				
				case CIWeatherEffects.eAutomnLeaves:
					mAutumnLeaves.SetActive(true);
				break;
				
				case CIWeatherEffects.eNightStars:
					mNightStars.SetActive(true);
				break;
			}
		}
	}
	
	public void startARandomEffect()
	{
		switch(Zalretra.Utilities.CIUtilities.Instance().mCurrentSeason)
		{
			case CISeasons.eWinter:
				// Range with int arguments excludes the upper bound, so this yields 1, 2 or 3,
				// which cast to eRain, eDrizzle or eSnow.
				int _rand = Random.Range(1, 4);
				startEffect((CIWeatherEffects)_rand);
				break;
			case CISeasons.eSpring:
				startEffect(CIWeatherEffects.eAutomnLeaves);
				break;
			case CISeasons.eAutumn:
				startEffect(CIWeatherEffects.eAutomnLeaves);
				break;
			case CISeasons.eSummer:
				startEffect(CIWeatherEffects.eAutomnLeaves);
				break;
		}
	}
	
	public void stopEffect(CIWeatherEffects inEffect)
	{
		mIsShowingEffect = CIWeatherEffects.eNone;
		
		switch (inEffect) 
		{ 
			case CIWeatherEffects.eRain:
				mRainEffect.SetActive(false);
			break;
			
			case CIWeatherEffects.eDrizzle:
				mDrizzleEffect.SetActive(false);
			break;
			
			case CIWeatherEffects.eSnow:
				mSnowEffect.SetActive(false);
			break;
			
			case CIWeatherEffects.eAutomnLeaves:
				mAutumnLeaves.SetActive(false);
			break;
			
			case CIWeatherEffects.eNightStars:
				mNightStars.SetActive(false);
			break;
		}
	}
	
	private ParticleSystem instantiate( ParticleSystem prefab, Vector3 position )
	{
		ParticleSystem _obj = GameObject.Instantiate(prefab, position, Quaternion.identity) as ParticleSystem;
		return _obj;
	}
}
