/*
 * Runs onClick either at once on press-down and drag, or only on click when mDeferredExecution is
 * set. Drops run it whenever the button is enabled. Each run sets UIButton.current to this button
 * for the handler's duration. is_drag records whether a drag or drop triggered it.
 */
using UnityEngine;

namespace Zalretra.NGUI {
    public class UIGridButton : UIButton {
        public int index        = 0;

        public bool is_drag     = false;
        public bool mDeferredExecution;

        void OnDrop(GameObject drag) {
            if (isEnabled) {
                UIButton.current	=	this;
                is_drag				=	true;
                EventDelegate.Execute(onClick);
                UIButton.current	=	null;
            }
        }

        public void OnPress(bool isDown) {
            if ( isDown && ( false == mDeferredExecution ) )
            {
                is_drag				=	false;
	            UIButton.current	=	this;
                EventDelegate.Execute(onClick);
                UIButton.current	=	null;
            }
        }

        protected virtual void OnDrag(Vector2 delta) {
            if (isEnabled && (false == mDeferredExecution)) {
                UIButton.current	=	this;
                is_drag				=	true;
                EventDelegate.Execute(onClick);
                UIButton.current	=	null;
            }
        }

        /// <summary>
        /// With deferred execution this and a drop are the only triggers, and a click reports
        /// is_drag as false.
        /// </summary>
        protected virtual void OnClick()
        {
            if(true == mDeferredExecution)
            {
                UIButton.current	=	this;
                is_drag				=	false;
                EventDelegate.Execute(onClick);
                UIButton.current	=	null;
            }
        }
    }
}
