/*
 * Holds one global instance set in Awake and switches effect GameObjects on and off, marking at
 * most one effect as showing.
 */
using UnityEngine;

public class CIGameEffectsManager : MonoBehaviour {
	
	public enum CIGameEffects {
		eNone,
		eFireWork,
	};
	
	public static CIGameEffectsManager Instance;
	
	//effects
	public GameObject mWinEffect;
	public GameObject mFireWorkEffect;
	
	public CIGameEffects mIsShowingEffect;
	
	// Use this for initialization
	void Awake () {
        Instance = this;
	}
	
	public void startEffect(CIGameEffects inEffect)
	{
		// Stops whatever effect is showing before marking and activating the new one.
		stopEffect(mIsShowingEffect);
		
		mIsShowingEffect = inEffect;
		
		switch (inEffect) {
		case CIGameEffects.eFireWork:
			mFireWorkEffect.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	public void startARandomEffect()
	{
		int numberOfEffects = System.Enum.GetNames(typeof(CIGameEffects)).Length;
		// Random.Range with ints excludes the upper bound, and the range starts at 1, so eNone is
		// never picked. With two names the result is always eFireWork.
		int randomNumber = Random.Range(1, numberOfEffects);
		startEffect( (CIGameEffects) randomNumber);
	}
	
	public void stopEffect(CIGameEffects inEffect)
	{
		mIsShowingEffect = CIGameEffects.eNone;
		switch (inEffect) {
		case CIGameEffects.eFireWork:
			mFireWorkEffect.SetActive(false);
			break;
		default:
			break;
		}
	}

	private ParticleSystem instantiate( ParticleSystem prefab, Vector3 position ) {
		ParticleSystem clone = Instantiate(prefab, position, Quaternion.identity) as ParticleSystem;
		return clone;
	}

}
