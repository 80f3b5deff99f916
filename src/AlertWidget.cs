/*
 * Holds one dialog variant's labels, image, count badge and confirm button, which AlertController
 * fills through the Set methods before activating the object. Most setters skip a null value or a
 * missing label, so text from an earlier showing stays in place. Enabling the object plays the
 * clip given to SetSFX. When the show tween ends, animateLabel fades in the message group, or for
 * the achievement dialog sets the confirm button rocking.
 */
using UnityEngine;
using System.Linq;
using Zalretra.Utilities;

public class AlertWidget : MonoBehaviour
{
    public GameObject mbadge;
    public GameObject mCloseButton = null;
    public UILabel m_titleLabel;
    public UILabel m_messageLabel;
    public UILabel m_cancelButtonLabel;
    public UILabel m_otherButtonLabel;
    public UILabel m_countLabel;
    public UISprite m_image;
    public UILabel m_imageTitle;

    public UISprite mBadge1,mBadge2;

    public GameObject mLifeUpdater;

    public AudioClip m_audioFX;

    /// <summary>
    /// AlertController calls SetSFX before activating the widget, so the current alert's clip plays
    /// as it appears.
    /// </summary>
    void OnEnable()
    {
        if (null != m_audioFX)
        {
            CIUtilities.PlaySound(m_audioFX);
        }
    }

    public void SetTitle(string title)
    {
        if (null != m_titleLabel && title != null)
        {
            m_titleLabel.text = title;
        }
    }

    /// <summary>
    /// The pressed colour is 0.12 darker in each channel and is not clamped. For example, the
    /// default (0.34, 0.65, 0.086) becomes (0.22, 0.53, -0.034). Any non-white colour gets white
    /// label text, and white gets black.
    /// </summary>
    public void SetButtonColor(Color c)
    {
        this.m_otherButtonLabel.gameObject.transform.parent.gameObject.GetComponent<UIButton>().defaultColor = c;
        this.m_otherButtonLabel.gameObject.transform.parent.gameObject.GetComponent<UIButton>().hover = c;
        Color pressedColor = c;
        pressedColor.g -= 0.12f;
        pressedColor.r -= 0.12f;
        pressedColor.b -= 0.12f;
        this.m_otherButtonLabel.gameObject.transform.parent.gameObject.GetComponent<UIButton>().pressed = pressedColor;

        if (c != Color.white)
        {
            this.m_otherButtonLabel.color = Color.white;
        }
        else if (c == Color.white)
        {
            this.m_otherButtonLabel.color = Color.black;
        }
    }

    public void SetMessage(string message)
    {
        if (null != m_messageLabel && message != null)
        {
            m_messageLabel.text = message;
            // The message group starts fully transparent so animateLabel can fade it in after the
            // show tween.
            m_messageLabel.gameObject.transform.parent.gameObject.GetComponent<UIWidget>().alpha = 0;
        }
    }

    /// <summary>
    /// The onupdate target of the ValueTo in animateLabel; it receives values from 0 to 1 over 0.4
    /// s.
    /// </summary>
    void updateAlpha(float inValue)
    {
        m_messageLabel.gameObject.transform.parent.gameObject.GetComponent<UIWidget>().alpha = inValue;
    }

    public void SetCloseButton(bool value)
    {
        mCloseButton.SetActive(value);
    }

    /// <summary>
    /// Tells which dialog it is by comparing itself with sibling 10 (achievement) and sibling 8
    /// (invite friends), the same child indices AlertController.AnimateShow uses.
    /// </summary>
    void animateLabel()
    {
        GameObject l_achievementObject = transform.parent.transform.GetChild(10).transform.gameObject;
        if (l_achievementObject == this.gameObject)//achievement alert dialog.
        {
            // Stopping earlier tweens and resetting the rotation keeps repeated showings from
            // adding rotation on top of a punch already running.
            iTween.Stop(this.m_otherButtonLabel.transform.parent.gameObject);
            this.m_otherButtonLabel.transform.parent.gameObject.transform.localRotation = Quaternion.identity;
            iTween.PunchRotation(this.m_otherButtonLabel.transform.parent.gameObject, iTween.Hash("z", 5, "time", 1.5, "looptype","pingPong", "delay", 0.2f));
            var l_boltUpdator = this.gameObject.GetComponent<boltAnimationOnPurchase>();
            if (l_boltUpdator != null)
            {
                l_boltUpdator.resetAnimationObjects();
                l_boltUpdator.UpdateBoltNumberLabel();
            }
        }
        else
        {
            m_messageLabel.gameObject.transform.parent.gameObject.GetComponent<UIWidget>().alpha = 0;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.4f, "onupdate", "updateAlpha"));
        }

        if (mLifeUpdater != null)
        {
            // Refreshes the life sprites from the fill amount of the life updater's second child.
            mLifeUpdater.GetComponent<CILifeUpdater>().updateLifeSprites(mLifeUpdater.transform.GetChild(1).GetComponent<UISprite>().fillAmount);
        }

        GameObject l_inviteAlertObject = transform.parent.transform.GetChild(8).transform.gameObject;
        if (l_inviteAlertObject == this.gameObject)//invite friends alert.
        {
            this.gameObject.GetComponent<InviteFriendAlertAnimation>().animateInviteFriendsSprite();
        }
    }

    public void resetInviteFriendsSprite()
    {
        this.gameObject.GetComponent<InviteFriendAlertAnimation>().resetInviteFriendsSprites();
    }
    public void SetCount(int count)
    {
         // Only a positive count shows the badge. Counts 1 to 99 use mBadge1 and 100 or more use
         // mBadge2, so 7 shows mBadge1 and 150 shows mBadge2. A zero or negative count hides the
         // badge and leaves the label text unchanged.
         if (null != m_countLabel && count != 0 && count > 0 )
         {
             if (this.mbadge != null)
             {
                 this.mbadge.SetActive(true);
                if (count < 100)
                {
                    this.mBadge1.enabled = true;
                    this.mBadge2.enabled = false;
                }
                else
                {
                    this.mBadge2.enabled = true;
                    this.mBadge1.enabled = false;
                }  
             }
             m_countLabel.text = count.ToString();
         }
         else if (this.mbadge != null)
         {
             mbadge.SetActive(false);
         }
    }

    public void SetCancelBtnText(string cancelText)
    {
        if (null != m_cancelButtonLabel && cancelText != null)
        {
            m_cancelButtonLabel.text = cancelText;
        }
    }

    public void SetOtherBtnText(string otherText)
    {
        if (null != m_otherButtonLabel && otherText != null)
        {
            m_otherButtonLabel.text = otherText;
            // Text longer than 15 characters drops to font size 20; for example, a 16-character
            // label uses 20 and a 15-character one uses 21.
            if (otherText.Length > 15)
            {
                m_otherButtonLabel.fontSize = 20;
            }
            else
            {
                m_otherButtonLabel.fontSize =  21;
            }

        }
    }

    public void SetImage(string imageName)
    {
        if (null != m_image && imageName != null)
        {
            m_image.spriteName = imageName;
        }
    }

    /// <summary>
    /// Unlike the other setters, this does not check m_image for null; AlertController calls it
    /// only when both sizes are non-zero.
    /// </summary>
    public void SetImageSize(int width, int height)
    {
        m_image.width = width;
        m_image.height = height;
    }

    public void SetImageTitle(string imageTitle)
    {
        if (null != m_imageTitle && imageTitle != null)
        {
            m_imageTitle.text = imageTitle;
        }
    }

    public void SetSFX(AudioClip audio)
    {
        m_audioFX = audio;
    }
}
