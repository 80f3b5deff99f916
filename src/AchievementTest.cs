/*
 * Test harness: Awake makes sure the Game Center and achievement-manager singletons exist, then
 * OnGUI draws two debug buttons, one that logs a parameter of one achievement condition and one
 * that advances another condition's progress by one.
 */
using UnityEngine;

public class AchievementTest : MonoBehaviour
{
    void Awake()
    {
		GameCenter.SharedInstance();
        GCAchievementManager.SharedInstance();
    }

    void OnGUI()
    {
        if(GUI.Button(new Rect(10, 10, 100, 100), "GetVal"))
        {
            string temp = GCAchievementManager.SharedInstance().GetAchievementParameterValue(GCAchievementTriggeringCondition.kWordSix, AchievementParam.kAchievementParamAID) as string;
            DebugUtility.Log(temp);
        }

        if(GUI.Button(new Rect(10, 120, 100, 100), "UpdateVal"))
        {
            GCAchievementManager.SharedInstance().UpdateAchievementProgress(GCAchievementTriggeringCondition.kWordTen, 1);
            DebugUtility.Log("Trying to post achievement");
        }
    }
}
