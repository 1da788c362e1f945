/*
 * Routes a dfControl's mouse events to two callbacks, a click callback and a long-press callback,
 * and passes each one the attached data object. Pressing schedules LongTouch after longTouch
 * seconds through Invoke. Dragging far enough or releasing cancels that schedule. Click invokes
 * click_binding only while isLong is false, and with longTouchContinues the long callback
 * reschedules itself at the same interval.
 */
using UnityEngine;
using System;
using System.Collections;
using com.ootii.Messages;

namespace Ire
{
    public class ButtonDataBinding : MonoBehaviour {
        public Action<object> click_binding;
        public Action<object> long_binding;
        public object   data = null;
        public float    longTouch = 0f;
        public bool     longTouchContinues = false;
        
        /// <summary>
        /// Set true by LongTouch and reset by OnDown and OnUp; while true, Click does nothing.
        /// </summary>
        private bool isLong = false;              
        protected dfControl control;
        
        protected virtual void Awake() {
            isLong = false;   
            control = GetComponent<dfControl>();
            control.Click += OnClick;
            control.MouseDown += OnDown;
            control.MouseUp += OnUp;
            control.MouseMove += OnDrag;
        }
        
        public void OnDown(dfControl sender, dfMouseEventArgs args) {
            isLong = false;  
            // A longTouch of zero or less disables long presses entirely, so only clicks are
            // reported.
            if(longTouch> 0)
                Invoke("LongTouch", longTouch);
        }
        
        public void OnDrag(dfControl sender, dfMouseEventArgs args) {
            // The squared length is compared with 10, so the threshold is about 3.16 units: a
            // delta of (3,2) gives 13 and cancels, while (2,2) gives 8 and does not.
            if( args.MoveDelta.sqrMagnitude > 10f ) {
                 CancelInvoke("LongTouch");
            }
        }
        
        public void OnUp(dfControl sender, dfMouseEventArgs args) {
            isLong = false;            
             CancelInvoke("LongTouch");
        }

        public void OnClick(dfControl sender, dfMouseEventArgs args) {
            Click();
        }
        
        public virtual void Click() {
            if( !isLong && click_binding != null )
                click_binding(data);
        }
        
        public virtual void LongTouch() {
            if( long_binding != null ) {
                isLong = true;
                long_binding(data);
                // Each call schedules the next one, so repeats go on until OnUp or a large drag
                // cancels them; nothing repeats when long_binding is null.
                if(longTouchContinues && longTouch >0)
                    Invoke("LongTouch", longTouch);
            }
        }

        IEnumerator LongTouchContinues() {
            while( isLong ) {
                long_binding(data);
                yield return new WaitForSeconds(longTouch);
            }
        }
    }
}
