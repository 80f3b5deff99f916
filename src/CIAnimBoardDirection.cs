/*
 * On each enable, stops any tween, returns the object to (0, -45, 0) and starts an endless
 * ping-pong bob along y.
 */
using UnityEngine;

public class CIAnimBoardDirection : MonoBehaviour
{
    Vector3 mOldPos = new Vector3(0.0f, -45.0f, 0.0f);
    void OnEnable()
    {
        iTween.Stop(this.gameObject);
        this.gameObject.transform.localPosition = mOldPos;
        iTween.MoveBy(this.gameObject, iTween.Hash("y", 0.01f, "time", 1.4, "looptype", "pingPong"));                                                            
    }
}
