/*
 * Hands out friend picture textures in array order, one per distinct id, and can briefly spread
 * textures 1 to 3 around texture 0 before moving them back. The count of stored ids is the next
 * free slot. ExpandRoutine saves the starting positions and sets m_isExpanding, so OnEnable can
 * put the textures back if the object was disabled mid-animation. ResetFriends hides every texture
 * and clears the ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.GamePlayer;


public class LevelCellFriendsContainer : MonoBehaviour {

	// =============================
	// Public Fields
	// =============================

	public UITexture[] m_friendsTex;
	
	// =============================
	// Private Fields
	// =============================

	private List<string>	m_friendsId;
	private bool	m_isExpanding;
	/// <summary>
	/// Starting local positions of textures 1 to 3, where index i holds texture i + 1; only
	/// ExpandRoutine fills this.
	/// </summary>
	private Vector3[]	m_expandOriginalPositions;

	// =============================
	// Private Types
	// =============================

	private enum ExpandDirection
	{
		kExpandDirectionRight = 0,
		kExpandDirectionTop = 1,
		kExpandDirectionDiagonal = 2,
	}

	// ===========================================================
	// Lifecycle
	// ===========================================================

	private void Start()
	{
		ResetFriends();
		m_isExpanding = false;
	}

	/// <summary>
	/// Disabling the object stops its coroutines, so an unfinished expand would leave textures
	/// displaced; the saved positions undo that.
	/// </summary>
	private void OnEnable()
	{
		if (m_isExpanding)
		{
			for (int i = 0; i < m_expandOriginalPositions.Length; ++i)
			{
				m_friendsTex[i + 1].transform.localPosition = m_expandOriginalPositions[i];
			}
			m_isExpanding = false;
		}
		ResetFriends();
	}

	// ======================================================================
	// Public API
	// ======================================================================

	public UITexture GetFriendTex(string fbId)
	{
		UITexture tex = null;

		// Returns null when every texture is taken or the id already has one; with four textures
		// and two ids stored, a new id gets texture 2.
		if (m_friendsId.Count < m_friendsTex.Length && !m_friendsId.Contains(fbId))
		{
			int index = m_friendsId.Count;
			tex = m_friendsTex[index];
			tex.gameObject.SetActive(true);
			m_friendsId.Add(fbId);
		}

		return tex;
	}

	public void ExpandCells()
	{
		// With a single friend there is nothing to spread out, and the flag keeps a second run
		// from overlapping.
		if (m_friendsId.Count > 1 && !m_isExpanding)
		{
			DebugUtility.Log("Expand friend textures");

			StartCoroutine(ExpandRoutine());
		}
	}
	
	// ===========================================================
	// Private Methods
	// ===========================================================

	private void ResetFriends()
	{
		if (m_friendsId == null)
		{
			m_friendsId = new List<string>();
		}

		m_friendsId.Clear();
		for (int i = 0; i < m_friendsTex.Length; ++i)
		{
			m_friendsTex[i].gameObject.SetActive(false);
		}
	}

	private IEnumerator ExpandRoutine()
	{
		Transform friendTrans1 = m_friendsTex[1].transform;
		Transform friendTrans2 = m_friendsTex[2].transform;
		Transform friendTrans3 = m_friendsTex[3].transform;

		Vector3 originalPos = m_friendsTex[0].transform.localPosition;
		Vector3 originalPos1 = friendTrans1.localPosition;
		Vector3 originalPos2 = friendTrans2.localPosition;
		Vector3 originalPos3 = friendTrans3.localPosition;

		// Offsets come from texture 1's width and height, placing textures 1, 2 and 3 to the right
		// of, above and diagonally from texture 0.
		Vector3 movedPos1 = originalPos + Vector3.right * m_friendsTex[1].width;
		Vector3 movedPos2 = originalPos + Vector3.up * m_friendsTex[1].height;
		Vector3 movedPos3 = originalPos + Vector3.right * m_friendsTex[1].width + Vector3.up * m_friendsTex[1].height;

		m_expandOriginalPositions = new Vector3[] { originalPos1, originalPos2, originalPos3 };
		m_isExpanding = true;
		StartCoroutine(MoveObject(friendTrans1, originalPos1, movedPos1, 0.5f));
		StartCoroutine(MoveObject(friendTrans2, originalPos2, movedPos2, 0.5f));
		StartCoroutine(MoveObject(friendTrans3, originalPos3, movedPos3, 0.5f));

		yield return new WaitForSeconds(3.5f);

		StartCoroutine(MoveObject(friendTrans1, movedPos1, originalPos1, 0.5f));
		StartCoroutine(MoveObject(friendTrans2, movedPos2, originalPos2, 0.5f));
		StartCoroutine(MoveObject(friendTrans3, movedPos3, originalPos3, 0.5f));

		// The return move takes 0.5 seconds, so this 0.7 second wait lets it finish before the
		// flag clears.
		yield return new WaitForSeconds(0.7f);
		m_isExpanding = false;
	}

	private IEnumerator MoveObject(Transform trans, Vector3 startPos, Vector3 endPos, float time)
	{
		// Unassigned, inactive textures are not moved; Lerp clamps i at 1, so the last frame lands
		// exactly on endPos.
		if (trans.gameObject.activeSelf)
		{
			float i = 0.0f;
			float rate = 1.0f/time;

			while (i < 1.0){
				i += Time.deltaTime * rate;
				trans.localPosition = Vector3.Lerp(startPos, endPos, i);
				yield return null;
			}
		}
	}
}
