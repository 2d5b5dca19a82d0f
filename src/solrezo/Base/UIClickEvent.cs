/*
 * Invokes _action on a mouse press over this object's collider, and does nothing while _action is
 * unset.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Solrezo.Base
{
    public class UIClickEvent : MonoBehaviour
    {
        public UnityAction _action;
        public System.Action _action2;

        private void OnMouseDown()
        {
            _action?.Invoke();
        }
    }
}
