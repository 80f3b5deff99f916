/*
 * Also runs onClick, when enabled, whenever something is dropped on it or it receives a drag
 * event.
 */
using UnityEngine;

namespace Zalretra.NGUI {
    public class UIBackgroundButton : UIButton {

        void OnDrop(GameObject drag) {
            if (isEnabled) { EventDelegate.Execute(onClick); }
        }

        protected virtual void OnDrag(Vector2 delta) {
            if (isEnabled) { EventDelegate.Execute(onClick); }
        }
    }
}
