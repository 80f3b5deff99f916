/*
 * On iPhone and Android only, shrinks the sibling UIRoot's manual width and height once in Awake
 * when the screen is narrow. Whenever scaling applies, it also asks CIMainController, once, to
 * enable automatic orientation flips.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour
{
    private UIRoot mRoot;
    public float mScale = 1.0f;

    void Awake()
    {
        mRoot = GetComponent<UIRoot>();
        UpdateUIRoots();
    }

    void UpdateUIRoots()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            int smallSize = Screen.width > Screen.height ? Screen.height : Screen.width;
            int largeSize = Screen.width > Screen.height ? Screen.width : Screen.height;

            // For example, 1080×1920 gives a ratio of 0.5625, so mScale is 1.38 and a manualWidth
            // of 720 becomes 521; ratios of 0.7 or more leave the sizes unchanged.
            float ratio = ((float) smallSize / largeSize);

            if (ratio < 0.600f)
                mScale = 1.380f;
            else if (ratio < 0.700f)
                mScale = 1.380f;
            else
                mScale = 1.0f;
            
            mRoot.manualWidth = (int)(mRoot.manualWidth / mScale);
            mRoot.manualHeight = (int)(mRoot.manualHeight / mScale);

            if (mScale != 1 && !CIMainController.Instance().mSetOrientations)
            {
                CIMainController.Instance().mSetOrientations = true;
                CIMainController.Instance().enbaleAutoFlips(true);
            }
        }
    }
}
