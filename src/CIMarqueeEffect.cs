using UnityEngine;

/// <summary>
/// Attach to a label with a super long text to make it marquee.
/// </summary>

[RequireComponent(typeof(UILabel))]
[AddComponentMenu("NGUI/Examples/Marquee Effect")]
public class CIMarqueeEffect : MonoBehaviour
{
	int charsPerSecond = 10;
	int delayAfterAnim = 4;


	UILabel mLabel;
	string mText;
	int mOffset = 0;

	int numberOfVisibleChar = 20;
	float mNextChar = 0f;
	
	float mDelayAfterAnim = 0f;
	
	void Update ()
	{
		if (gameObject.activeSelf)
		{
			if(mLabel == null)
			{
				mLabel = GetComponent<UILabel>();
				mText = mLabel.text;

				// Integer division, then doubled. Example: width 260 and font 26 give 10, so 20
				// visible characters.
				numberOfVisibleChar = mLabel.width / mLabel.fontSize;
				numberOfVisibleChar = (int)((float)numberOfVisibleChar * 2f); //Took this calc from the Unity where they assume Font 13 pt will have ~20 chars, setting font too 26 pts

				mOffset = numberOfVisibleChar;
			}
			else
			{
				/// In case of multilanguage, number of visible char might get changed.
				/// Hence update ot on each frame.
				numberOfVisibleChar = mLabel.width / mLabel.fontSize;
				numberOfVisibleChar = (int)((float)numberOfVisibleChar * 2f); //Took this calc from the Unity where they assume Font 13 pt will have ~20 chars, setting font too 26 pts
				mOffset = Mathf.Max(mOffset, numberOfVisibleChar);
			}

			int length = mText.Length;
			
			// Text that fits is shown whole, and the component removes itself.
			if (length <= numberOfVisibleChar)
			{
				mLabel.text = mText;
				Destroy(this);
			}
			else if (mOffset <= length)
			{
				if (mNextChar <= RealTime.time)
				{
					charsPerSecond = Mathf.Max(1, charsPerSecond);
					float delay = 1f / charsPerSecond;
					mNextChar = RealTime.time + delay;
					// Shows a window of numberOfVisibleChar ending at mOffset. It moves one
					// character every 1/charsPerSecond seconds, 0.1 s at the default 10.
					mLabel.text = mText.Substring(mOffset - numberOfVisibleChar, numberOfVisibleChar);
					++mOffset;
					mDelayAfterAnim = RealTime.time + delayAfterAnim;
				}
			}
			else
			{
				// After the last window, the end stays for delayAfterAnim/2 = 2 s (integer
				// division). The start then shows until the delay ends, and the scroll restarts.
				if(mDelayAfterAnim > RealTime.time + delayAfterAnim/2)
				{
					//nothing
				}
				else if(mDelayAfterAnim <= RealTime.time)
				{
					mOffset = numberOfVisibleChar;
					mNextChar = 0f;
				}
				else
				{
					mLabel.text = mText.Substring(0, numberOfVisibleChar);
				}
			}
		}
	}
}
