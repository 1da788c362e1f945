/*
 * Turns the attached Collider into a trigger volume that reacts only to objects tagged Player.
 * Enter, stay and exit each send their own list of bindings. Each binding calls a public,
 * parameterless instance method by name through reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ire
{
    /// <summary>
    /// 트리거 클래스
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class Trigger : MonoBehaviour
    {
        /// <summary>
        /// 트리거 시작 이벤트
        /// </summary>
        public ComponentBinding[] InTrigger;
        /// <summary>
        /// 트리거 지속 이벤트
        /// </summary>
        public ComponentBinding[] StayTrigger;
        /// <summary>
        /// 트리거 종료 이벤트
        /// </summary>
        public ComponentBinding[] OutTrigger;

        protected virtual void Awake()
        {
            // Forcing isTrigger means overlaps raise trigger messages instead of physical
            // collisions.
            base.GetComponent<Collider>().isTrigger = true;
            base.gameObject.layer = LayerMask.NameToLayer("trigger");
        }
        protected virtual bool OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                BroadCastEvent(InTrigger);
                return true;
            }
            return false;
        }
        protected virtual bool OnTriggerExit(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                BroadCastEvent(OutTrigger);
                return true;
            }
            return false;
        }
        protected virtual void OnTriggerStay(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                BroadCastEvent(StayTrigger);
            }
        }
        /// <summary>
        /// Removes only this component. The GameObject and its collider remain.
        /// </summary>
        public virtual void End()
        {
            UnityEngine.Object.Destroy(this);
        }
        public void Destroy()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }

        protected void BroadCastEvent(ComponentBinding[] bindings)
        {
            if (bindings != null)
            {
                int i = 0;
                int num = bindings.Length;
                while (i < num)
                {
                    ComponentBinding componentBinding = bindings[i];
                    if (componentBinding.component != null)
                    {
                        // The method is looked up at runtime by name. A name with no matching
                        // public, parameterless instance method makes InvokeMember throw.
                        componentBinding.component.GetType().InvokeMember(componentBinding.method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, componentBinding.component, null);
                    }
                    i++;
                }
            }
        }
    }
}
