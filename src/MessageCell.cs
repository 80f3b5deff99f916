/*
 * Fills one message row from outside: callers set the title, description, picture and icon through
 * setters, and SetFriendType chooses a follow state for an id, which updateCellUI turns into icon
 * visibility. SetPicture routes the texture through the Facebook helper, while SetPictureDirect
 * assigns it to the texture as is. The checkbox can be set or read, and CheckStateChanged
 * broadcasts its value to every subscriber.
 */
using UnityEngine;
using Zalretra.Utilities;
using Zalretra.GamePlayer;

public class MessageCell : MonoBehaviour 
{
	public UILabel m_title;
	public UILabel m_description;
	public UITexture m_picture;
	public UIToggle m_checkBox;
	public UISprite m_icon;
	public GameObject mFollowerIcon;
	public GameObject mFacebookIcon;

	/// <summary>
	/// Static, so one subscriber list serves every cell, and handlers get only the bool, not which
	/// cell changed.
	/// </summary>
	public static event OnMessageCellCheckStateChanged MessageCellCheckStateChange;
	public delegate void OnMessageCellCheckStateChanged(bool isChecked);
	
	public void SetTitle(string title)
	{
		m_title.text = title;
	}

	public void SetDescription(string description)
	{
		m_description.text = description;
	}

	public void SetPicture(Texture picture)
	{
		FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(picture, m_picture);
	}

	public void SetFriendType(string fid)
	{
		FollowerCellStatus cellStatus = FollowerCellStatus.kNone;

		bool isFbFriend = FacebookInterface.SharedInstance().isFbFriend(fid);
		// Facebook friends, bot ids and ids shorter than four characters get no follow option and
		// show the Facebook badge instead.
		if( isFbFriend || CIUtilities.isBotId(fid) || fid.Length < 4)
		{
			cellStatus = FollowerCellStatus.kNone;
		}
		else
		{
			//Check if already following or not.
			if(FollowersManager.SharedInstance().isAlreadyInFollwersList(fid))
			{
				cellStatus = FollowerCellStatus.kUnFollow;
			}
			else
			{
				//check if can follow or not.
				int followerLimit = CIGamePlayer.Instance().getFollowersLimit();
				// Strictly greater: with a limit of 50, a count of 49 gives kFollow, and a count
				// of 50 gives kLimitReached.
				if(followerLimit > FollowersManager.SharedInstance().getTotalNumberOfFollowers())
				{
					cellStatus = FollowerCellStatus.kFollow;
				}
				else
				{
					cellStatus = FollowerCellStatus.kLimitReached;
				}
			}
		}
		updateCellUI(cellStatus);
	}

	void updateCellUI(FollowerCellStatus status)
	{
		// Only follow and unfollow show the follower icon; only kNone shows the Facebook badge.
		switch(status)
		{
		case FollowerCellStatus.kNone:
			mFollowerIcon.SetActive(false);
			mFacebookIcon.SetActive(true);
			break;
		case FollowerCellStatus.kFollow:
			mFollowerIcon.SetActive(true);
			mFacebookIcon.SetActive(false);
			mFollowerIcon.GetComponent<UISprite>().spriteName = "follow_icon";
			break;
		case FollowerCellStatus.kUnFollow:
			mFollowerIcon.SetActive(true);
			mFacebookIcon.SetActive(false);
			mFollowerIcon.GetComponent<UISprite>().spriteName = "following_icon";
			break;
		// Both icons are hidden, so the sprite name set here is not visible until a later state
		// shows the follower icon.
		case FollowerCellStatus.kLimitReached:
			mFollowerIcon.SetActive(false);
			mFacebookIcon.SetActive(false);
			mFollowerIcon.GetComponent<UISprite>().spriteName = "following_icon";
			break;
		}
	}

	public void SetPictureDirect(Texture picture)
	{
		m_picture.mainTexture = picture;
	}

	public void SetCheckBoxState(bool isChecked)
	{
		m_checkBox.value = isChecked;
	}
	
	public bool GetCheckBoxState()
	{
		return m_checkBox.value;
	}
	
	public void CheckStateChanged()
	{
		// The event is null when nothing has subscribed, so it is invoked only after this check.
		if(MessageCellCheckStateChange != null)
		{
			MessageCellCheckStateChange.Invoke(m_checkBox.value);
		}
	}
	
	public void SetIconSprite(string sprite)
	{
		m_icon.spriteName = sprite;
	}
}
