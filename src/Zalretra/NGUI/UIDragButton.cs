/*
 * A drag runs onClick once per press: the first drag event sets is_drag, and OnPress clears it
 * again.
 */
using UnityEngine;

namespace Zalretra.NGUI {
    public class UIDragButton : UIButton {

        public bool is_drag = false;

        protected virtual void OnDrag(Vector2 delta) {
            if (isEnabled && !is_drag) {
                EventDelegate.Execute(onClick);
                is_drag = true;
            }
        }

        public void OnPress(bool isDown) {
            is_drag = false;
        }
    }
}
