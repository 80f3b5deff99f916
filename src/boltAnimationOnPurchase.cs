/*
 * Animates the on-screen bolt counter from the number its label shows to the stored
 * "cash_balance". animateBoltCount picks the tag graphic for the balance's digit count, marks the
 * player as animating and starts zoomInTagIncrementScore, which enlarges the tag, shows the signed
 * difference and tweens a value whose updates drive incrementCountAnim. iTween then calls
 * animationCompleted, which writes the exact balance, hides the helper labels, clears the
 * animating flag and runs the stored callback. moveLabel flies the increment label to the tag and
 * then chains into the same counting step, and the label text is the only record of the starting
 * value.
 */
using UnityEngine;
using System.Collections;

public delegate void boltAnimationCompleted();

public class boltAnimationOnPurchase : MonoBehaviour
{
    public GameObject mBoltTag;
    public UILabel mTagCount;
    public GameObject mAnimTag;
    public GameObject mIncTag;
    public GameObject mTags;

    public AudioClip mCountSFX;
    public AudioClip mLabelIncSFX;

    /// <summary>
    /// animationCompleted runs this callback. animateBoltCount and assignCallbackAfterAnimation
    /// both overwrite it, so only the latest callback is kept.
    /// </summary>
    public boltAnimationCompleted m_callback = null;
    
    /// <summary>
    /// False when the balance is below the shown count, which places the moving label 30 units
    /// lower in incrementCountAnim.
    /// </summary>
    private bool isIncrementing = false;

    public void animateBoltCount(boltAnimationCompleted callback = null)
    {
        // set the completion callback
        m_callback = callback;
        // If any of the five references is missing, nothing animates and the callback is stored
        // but not run here.
        if (isAllAnimationGameObjectsPresent())
        {
            UpdateBoltNumberLabel();
            Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(true);
            zoomInTagIncrementScore();
        }
    }

    public void assignCallbackAfterAnimation(boltAnimationCompleted callback)
    {
        m_callback = callback;
    }

    void moveLabel(Vector3 v)
    {
        mIncTag.transform.position = v;

        int currentBoltCount = 0;
        try
        {
            // Label text that cannot be parsed, including empty text, counts as 0, so the whole
            // balance is shown as the increase.
            currentBoltCount = System.Convert.ToInt32(mTagCount.text);
        }
        catch
        {
            currentBoltCount = 0;
        }

        int nextBoltCount = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
        int diffBoltCount = nextBoltCount - currentBoltCount;

        if (diffBoltCount < 0)
        {
            isIncrementing = false;
            mIncTag.GetComponent<UILabel>().text = diffBoltCount.ToString();
        }
        else
        {
            isIncrementing = true;
            mIncTag.GetComponent<UILabel>().text = "+" + diffBoltCount.ToString();
        }
        
        mIncTag.SetActive(true);
        System.Collections.Hashtable iTweenParams = new System.Collections.Hashtable();
        
        Zalretra.Utilities.CIUtilities.PlaySound(mLabelIncSFX);
        
        iTweenParams["time"] = 0.8f;
        // iTween calls the named method on oncompletetarget by name, so renaming
        // zoomInTagIncrementScore also requires changing these strings.
        iTweenParams["oncomplete"] = "zoomInTagIncrementScore";
        iTweenParams["oncompletetarget"] = gameObject;
        
        iTweenParams["x"] = mBoltTag.transform.position.x;
        iTweenParams["y"] = mBoltTag.transform.position.y;
        
        iTween.MoveTo(mIncTag, iTweenParams);
    }

    void zoomInTagIncrementScore()
    {
        mBoltTag.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        int currentBoltCount = 0;
        try
        {
            currentBoltCount = System.Convert.ToInt32(mTagCount.text);
        }
        catch
        {
            currentBoltCount = 0;
        }

        int nextBoltCount = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
        // For example, label "40" with a balance of 100 gives a difference of 60, shown as "+60",
        // while a balance of 25 gives "-15" and sets isIncrementing to false.
        int diffBoltCount = nextBoltCount - currentBoltCount;

        mAnimTag.SetActive(true);
        
        if (diffBoltCount < 0)
        {
            isIncrementing = false;
            mAnimTag.GetComponent<UILabel>().text = diffBoltCount.ToString();
        }
        else
        {
            isIncrementing = true;
            mAnimTag.GetComponent<UILabel>().text = "+" + diffBoltCount.ToString();
        }
        
        System.Collections.Hashtable iTweenParams = new System.Collections.Hashtable();

        iTweenParams["time"] = 0.8f;
        Zalretra.Utilities.CIUtilities.PlaySound(mCountSFX);

        iTweenParams["onupdate"] = "incrementCountAnim";
        iTweenParams["oncomplete"] = "animationCompleted";
        iTweenParams["oncompletetarget"] = gameObject;
        
        iTweenParams["from"] = currentBoltCount;
        // The tween runs from the shown count to one past the balance, and animationCompleted then
        // overwrites the label with the exact balance.
        iTweenParams["to"] = nextBoltCount + 1;

        iTween.ValueTo(gameObject, iTweenParams);
    }

    void incrementCountAnim(float value)
    {
        int currentBoltCount = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
        // The label rises as the value nears the balance: with a balance of 100, a value of 40
        // puts it at y -240 and a value of 100 at y 0, or at -30 when decreasing.
        mAnimTag.transform.localPosition = new Vector3(30, 4 * (value - currentBoltCount) - (isIncrementing ? 0 : 30), 0);
        mTagCount.text = Mathf.FloorToInt(value).ToString();
    }

    /// <summary>
    /// Runs m_callback even when a reference is missing, so the caller is always notified.
    /// </summary>
    void animationCompleted()
    {
        if (isAllAnimationGameObjectsPresent())
        {
            mTagCount.text = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0).ToString();
            mIncTag.SetActive(false);
            mBoltTag.transform.localScale = new Vector3(1f, 1f, 1f);
            mAnimTag.SetActive(false);
            Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);
        }

        if (m_callback != null)
            m_callback();
    }

    /// <summary>
    /// Restores the same end state as animationCompleted without running the callback.
    /// </summary>
    public void resetAnimationObjects()
    {
        if (isAllAnimationGameObjectsPresent())
        {
            mTagCount.text = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0).ToString();
            mIncTag.SetActive(false);
            mBoltTag.transform.localScale = new Vector3(1f, 1f, 1f);
            mAnimTag.SetActive(false);
            Zalretra.GamePlayer.CIGamePlayer.Instance().setAnimating(false);
        }
    }

    private bool isAllAnimationGameObjectsPresent()
    {
        bool retVal = false;
        // Relies on Unity's overloaded null test, so a destroyed object also counts as missing.
        retVal = mBoltTag == null ? false : true;
        if (retVal == false)
            return retVal;
        retVal = mTagCount == null ? false : true;
        if (retVal == false)
            return retVal;
        retVal = mAnimTag == null ? false : true;
        if (retVal == false)
            return retVal;
        retVal = mTags == null ? false : true;
        if (retVal == false)
            return retVal;
        retVal = mIncTag == null ? false : true;
        if (retVal == false)
            return retVal;
        return retVal;
    }
    
	public void UpdateBoltNumberLabel()
	{
        int boltBalance = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);

        int inputNumber = boltBalance;
        // A balance of 0 or less leaves the tags as they are.
        if (inputNumber > 0)
        {
            int numDigits = 0;

            while (inputNumber != 0)
            {
                inputNumber /= 10;
                numDigits++;
            }

            // mTags needs at least three children. A balance of 7 shows child 0, 42 shows child 1,
            // 250 shows child 2 at normal width and 1234 shows child 2 stretched 1.5 times
            // horizontally; five or more digits fall back to child 0.
            switch (numDigits)
            {
                case 1:
                    mTags.transform.GetChild(0).gameObject.SetActive(true);
                    mTags.transform.GetChild(1).gameObject.SetActive(false);
                    mTags.transform.GetChild(2).gameObject.SetActive(false);
                break;
                case 2:
                    mTags.transform.GetChild(0).gameObject.SetActive(false);
                    mTags.transform.GetChild(1).gameObject.SetActive(true);
                    mTags.transform.GetChild(2).gameObject.SetActive(false);
                break;
                case 3:
                    mTags.transform.GetChild(0).gameObject.SetActive(false);
                    mTags.transform.GetChild(1).gameObject.SetActive(false);
                    mTags.transform.GetChild(2).gameObject.transform.localScale = new Vector3(1, 1, 1);
                    mTags.transform.GetChild(2).gameObject.SetActive(true);
                break;
                case 4:
                    mTags.transform.GetChild(0).gameObject.SetActive(false);
                    mTags.transform.GetChild(1).gameObject.SetActive(false);
                    mTags.transform.GetChild(2).gameObject.transform.localScale = new Vector3(1.5f, 1, 1);
                    mTags.transform.GetChild(2).gameObject.SetActive(true);
                break;
                default:
                    mTags.transform.GetChild(0).gameObject.SetActive(true);
                    mTags.transform.GetChild(1).gameObject.SetActive(false);
                    mTags.transform.GetChild(2).gameObject.SetActive(false);
                break;
            }
        }
	}
}
