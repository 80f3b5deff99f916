/*
 * Plays a one-shot crown drop on a level cell: SetAnimateCrownFall arms a flag, and
 * AnimateCrownFall consumes it. The crown is shown, eased 100 local units down with a sound and a
 * short rotation punch. When the move ends, crownFallen restores the crown's rotation, visibility
 * and position.
 */
using UnityEngine;
using System.Collections;
using Zalretra.Utilities;
using P31;

public class LevelCell : MonoBehaviour
{
    /// <summary>
    /// Cleared as the animation starts, so a second AnimateCrownFall call does nothing until the
    /// flag is armed again.
    /// </summary>
    bool shouldAnimateCrownFall;

    public GameObject mCrown;
    public AudioClip mCrownFallSFX;
    Vector3 intialCrownPosition;

    public void SetAnimateCrownFall(bool value)
    {
        shouldAnimateCrownFall = value;
    }

    public void AnimateCrownFall()
    {
        if (shouldAnimateCrownFall)
        {
            shouldAnimateCrownFall = false;
            // The start position is saved so that crownFallen can put the crown back for the next
            // fall.
            intialCrownPosition = mCrown.transform.localPosition;
            mCrown.SetActive(true);
            Vector3 finalCrownPosition = intialCrownPosition;
            finalCrownPosition.y -= 100;

            Hashtable position = new Hashtable();
            position["position"] = finalCrownPosition;
            position["islocal"] = true;
            position["time"] = 1.2f;
            position["delay"] = 0.4f;
            position["oncomplete"] = "crownFallen";
            position["oncompletetarget"] = gameObject;
            // easeInBack makes the crown lift slightly before dropping.
            position["easetype"] = iTween.EaseType.easeInBack;
            iTween.MoveTo(mCrown, position);

            CIUtilities.PlaySound(mCrownFallSFX);
            iTween.PunchRotation(mCrown, iTween.Hash("time", 0.4f, "z", -20f));	
        }
    }

    void crownFallen()
    {
        // Stopping all tweens first keeps the looping or pending rotation punch from overwriting
        // the reset below.
        iTween.Stop(mCrown);
        mCrown.transform.localRotation = Quaternion.identity;
        mCrown.SetActive(false);
        mCrown.transform.localPosition = intialCrownPosition;
        shouldAnimateCrownFall = false;
    }

}
