/*
 * Represents one selectable friend row. Setters fill the title, the description and a square
 * profile picture. SetFriendType chooses which badge to show for a given id. Checkbox changes are
 * broadcast through a static event.
 */
using UnityEngine;

public class AskFriendCell : MonoBehaviour
{
	public UILabel m_title;
	public UILabel m_description;
	public UITexture m_picture;
	public UIToggle m_checkBox;
	public GameObject mFollowerIcon;
	public GameObject mFacebookIcon;

	public delegate void OnAskFriendCellCheckStateChanged(bool isChecked);
	/// <summary>
	/// The event is static, so one subscription receives changes from every cell at once. The
	/// handler gets only the new checked value, not which cell changed.
	/// </summary>
	public static event AskFriendCell.OnAskFriendCellCheckStateChanged AskFriendCellCheckStateChange;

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
	
	public void SetCheckBoxState(bool isChecked)
	{
		m_checkBox.value = isChecked;
	}
	
	/// <summary>
	/// Classifies the id, then updates the icons. Facebook friends, bot ids and ids shorter than
	/// four characters get kNone; for example, "123" is kNone even if it is unknown. Any other id
	/// is kUnFollow when already followed. Otherwise it is kFollow while the follower count is
	/// below the player's limit, and kLimitReached once it is not.
	/// </summary>
	public void SetFriendType(string fid)
	{
		FollowerCellStatus status = FollowerCellStatus.kNone;
		
		bool isValidFBFriend = FacebookInterface.SharedInstance().isFbFriend(fid);
		if(isValidFBFriend || Zalretra.Utilities.CIUtilities.isBotId(fid) || fid.Length<4)
		{
			status = FollowerCellStatus.kNone;
		}
		else
		{
			if(FollowersManager.SharedInstance().isAlreadyInFollwersList(fid))
			{
				status = FollowerCellStatus.kUnFollow;
			}
			else
			{
				int followerLimit = Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLimit();
				if(followerLimit>FollowersManager.SharedInstance().getTotalNumberOfFollowers())
				{
					status = FollowerCellStatus.kFollow;
				}
				else
				{
					status = FollowerCellStatus.kLimitReached;
				}
			}
		}
		
		updateCellUI(status);
	}
	/// <summary>
	/// kNone shows only the Facebook icon. The three follow states hide it and set the follower
	/// sprite name; kUnFollow and kLimitReached use the same sprite.
	/// </summary>
	private void updateCellUI(FollowerCellStatus status)
	{
		switch(status)
		{
		case FollowerCellStatus.kNone:
		{
			mFollowerIcon.SetActive(false);
			mFacebookIcon.SetActive(true);
			break;
		}
		case FollowerCellStatus.kFollow:
		{
			mFollowerIcon.SetActive(false);
			mFacebookIcon.SetActive(false);
			mFollowerIcon.GetComponent<UISprite>().spriteName = "follow_icon";
			break;
		}
		case FollowerCellStatus.kUnFollow:
		{
			mFollowerIcon.SetActive(false);
			mFacebookIcon.SetActive(false);
			mFollowerIcon.GetComponent<UISprite>().spriteName = "following_icon";
			break;
		}
		case FollowerCellStatus.kLimitReached:
		{
			mFollowerIcon.SetActive(false);
			mFacebookIcon.SetActive(false);
			mFollowerIcon.GetComponent<UISprite>().spriteName = "following_icon";
			break;
		}
		}
		     
	}
	
	public bool GetCheckBoxState()
	{
		return m_checkBox.value;
	}
	
	public void CheckStateChanged()
	{
		// Invoking an event with no subscribers would throw, so the check guards against a null
		// delegate.
		if (AskFriendCellCheckStateChange != null)
		{
			AskFriendCellCheckStateChange(m_checkBox.value);
		}
	}
}
