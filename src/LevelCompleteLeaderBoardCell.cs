/*
 * Fills one leaderboard row with the name, score, rank and picture, and picks star sprites from
 * the score.
 */
using UnityEngine;
using System;
using Zalretra.GamePlayer;


public class LevelCompleteLeaderBoardCell : MonoBehaviour
{

    // =============================
    // Public Fields
    // =============================

    public UILabel m_name;
    public UILabel m_score;
    public UILabel m_rank;
    public UITexture m_picture;

    public GameObject mStar1;
    public GameObject mStar2;
    public GameObject mStar3;

    // ======================================================================
    // Public API
    // ======================================================================

    public void SetName(string name)
    {
        m_name.text = name;
    }
    public void SetScore(string score)
    {
        m_score.text = score;
        // The score text is parsed as a whole number, so text that isn't one makes Convert.ToInt32
        // throw before the stars change.
        SetStars(System.Convert.ToInt32(score));
    }

    void SetStars(int score)
    {
        // Sprites are only ever switched to the empty star here: 1 star empties stars 2 and 3, 2
        // stars empty star 3, and any other count leaves all three as they were.
        int stars = CIGamePlayer.Instance().getStarForScore(score);

        if (stars == 1)
        {
            mStar2.GetComponent<UISprite>().spriteName = "empty_star";
            mStar3.GetComponent<UISprite>().spriteName = "empty_star";
        }
        else if (stars == 2)
        {
            mStar3.GetComponent<UISprite>().spriteName = "empty_star";
        }
    }

    public void SetRank(string rank)
    {
        m_rank.text = rank;
    }

    public void SetPicture(Texture picture)
    {
        // disable user picture if there's no picture
        if (null == picture)
        {
            m_picture.enabled = false;
        }
        // otherwise, display picture
        else
        {
            m_picture.enabled = true;
        }

        // show FB pic of user on the square texture
        FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(picture, m_picture);
    }
}
