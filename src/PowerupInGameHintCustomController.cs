/*
 * Shows a friend's profile picture on a hint powerup button. Five seconds after the object is
 * enabled, it looks up the hint friend's id and records the button as waiting for that id's
 * picture. It then uses the cached texture directly or requests a download, whose completion event
 * applies the picture. With no friend id, the button's texture is cleared after another five
 * seconds. Holders and the event subscription last only while the object is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupInGameHintCustomController : MonoBehaviour
{
    public PowerupButton m_hintButton;

    /// <summary>
    /// Maps a profile id to a List&lt;object&gt; of objects waiting for that picture.
    /// </summary>
    Dictionary<string, object> m_fbProilePicHolders;

    void Awake()
    {
        m_fbProilePicHolders = new Dictionary<string, object>();
    }

    void OnDestroy()
    {
        m_fbProilePicHolders = null;
    }

    void OnEnable()
    {
        FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
        // Hides the texture component until a picture exists, so an empty texture is not drawn.
        if (m_hintButton.GetComponent<UITexture>().mainTexture == null)
        {
            m_hintButton.GetComponent<UITexture>().enabled = false;
        }
        Invoke("DisplayHintFriendProfilePic", 5.0f);
    }

    void OnDisable()
    {
        m_fbProilePicHolders.Clear();
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
    }

    void DisplayHintFriendProfilePic()
    {
        string hintFriendId = PowerupManager.SharedInstance().GetHintFriendId();
        if (hintFriendId != null)
        {
            AddFBProfilePicHolder(hintFriendId, m_hintButton);

            Texture2D texture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(hintFriendId);
            if (null == texture)
            {
                FBProfilePicTextureCache.SharedInstance().AddTextureToCache(hintFriendId);
            }
            else
            {
                FBProfilePicDownlodHandler(hintFriendId, texture);
            }
        }
        else
        {
             Invoke("removeTexture", 5.0f);
        }
    }

    void removeTexture()
    {
        m_hintButton.SetButtonTexture(null);
    }

    /// <summary>
    /// Appends rather than replaces, so the same holder can be listed twice under one id within a
    /// single enabled period.
    /// </summary>
    void AddFBProfilePicHolder(string fbId, object holder)
    {
        if (m_fbProilePicHolders.ContainsKey(fbId))
        {
            List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
            holders.Add(holder);
        }
        else
        {
            m_fbProilePicHolders.Add(fbId, new List<object> { holder });
        }
    }

    void FBProfilePicDownlodHandler(string fbId, Texture2D texture)
    {
        // Ignores null textures and ids no holder is waiting for, including downloads requested
        // elsewhere.
        if (null != texture && m_fbProilePicHolders.ContainsKey(fbId))
        {
            List<object> holders = m_fbProilePicHolders[fbId] as List<object>;
            foreach (object holder in holders)
            {
                if (holder is PowerupButton)
                {
                    PowerupButton button = holder as PowerupButton;

                    // refresh texture update
                    button.gameObject.SetActive(false);
                    button.gameObject.SetActive(true);

                    button.SetButtonTexture(texture);
                }
                else
                {
                    DebugUtility.Log("PowerupInGameHintCustomController: Unknown holder type!!");
                }
            }
        }
    }

}
