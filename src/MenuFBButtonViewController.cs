/*
 * Shows the Facebook login controls on the menu only when no session is valid and enough levels
 * are complete, and moves the single-player button into the gap when they are hidden. The check
 * runs on enable and again on returning from background.
 */
using UnityEngine;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using System;

public class MenuFBButtonViewController : MonoBehaviour
{
    public GameObject m_devider1;
    public GameObject m_devider2;
    public GameObject m_orLabel;
    public GameObject m_fbButton;
    public GameObject mSinglePlayerButton;
    private Vector3 mSinglePlayerPosition;
    public GameObject m_bonusLabel;

    //-------------------------------------------------------------------------

    void Awake()
    {
        // Saved so that the button can return to its original spot when the Facebook controls
        // reappear.
        mSinglePlayerPosition = mSinglePlayerButton.transform.position;
    }
    
    //-------------------------------------------------------------------------

    void UpdateFBContents()
    {
        // The threshold comes from the "fb_syncLevel" game setting. With a threshold of 5 and 3
        // levels complete, the controls stay hidden.
        int numberOfLevelsForFB = Convert.ToInt16 (CIGameEngine.Instance().mGameSettings["fb_syncLevel"]);
        int numberOfLevelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();

        bool isVisible = !FacebookInterface.SharedInstance().isSessionValid();

        if ( isVisible && numberOfLevelsCompleted < numberOfLevelsForFB )
            isVisible = false;

		SetFBContentsVisible(isVisible);

        if (isVisible)
        {
            mSinglePlayerButton.transform.position = mSinglePlayerPosition;
        }
        else
        {
            // When hidden, the button takes the place of the "or" label.
            mSinglePlayerButton.transform.position = m_orLabel.transform.position;
        }
    }

    //-------------------------------------------------------------------------

    public void SetFBContentsVisible(bool isVisible)
    {
        m_devider1.SetActive( isVisible );
        m_devider2.SetActive( isVisible );
        m_orLabel.SetActive( isVisible );
        m_fbButton.SetActive( isVisible );
        
        // The bonus label is only ever hidden here, never shown.
        if ( !isVisible )
            m_bonusLabel.SetActive( false );
    }

    //-------------------------------------------------------------------------

    void OnEnable()
    {
        UpdateFBContents();
    }

    //-------------------------------------------------------------------------

    void OnApplicationPause(bool pauseStatus)
    {
        // Coming back from background
        if ( !pauseStatus )
        {
            UpdateFBContents();
        }
    }
}
