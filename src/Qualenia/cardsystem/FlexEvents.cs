/*
 * Builds lazily enumerated handler sequences for FlexEventTrigger.triggersV2 and assigns them,
 * with FlexClick adapting plain delegates to IFlexClick: left click calls the first action, right
 * click the optional second, and every other callback does nothing. SetAction rebinds a UnityEvent
 * to a single runtime listener.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using System;

namespace qualenia.cardsystem {
    public static class FlexEvents {
        /// <summary>
        /// An iterator: nothing is created until the sequence is enumerated, and each enumeration
        /// yields a fresh FlexClick.
        /// </summary>
        public static IEnumerable <IFlexHandler> Click (Action<GameObject> act)
        {
            yield return  new FlexClick(act, null);
        }
        /// <summary>
        /// A null drag is yielded as is; FlexEventTrigger.ForEach skips it because null fails the
        /// is test.
        /// </summary>
        public static IEnumerable <IFlexHandler > ClickDrag(Action<GameObject> act, IFlexDrag drag)
        {
            yield return new FlexClick(act, null);
            yield return drag ;
        }

            public static IEnumerable<IFlexHandler> Clicks(Action<GameObject> act, Action<GameObject>act2)
        {
            yield return new FlexClick(act, act2);
        }
        public static IEnumerable <IFlexHandler >Empty()
        {
            yield break;
        }
        /// <summary>
        /// Throws NullReferenceException if o has no FlexEventTrigger component.
        /// </summary>
        public static void SetFlexHandlers(this GameObject o, IEnumerable<IFlexHandler> handlers)
        {
            o.GetComponent<FlexEventTrigger>().triggersV2 = handlers.ToArray();
        }

        public static void SetAction(this UnityEvent evt, Action act)
        {
            // RemoveAllListeners clears only runtime listeners, so inspector-saved ones still fire
            // alongside act.
            evt.RemoveAllListeners();
            evt.AddListener(  new UnityAction( act)  );
        }
    }
    class FlexClick : IFlexClick
    {
        Action<GameObject> act;
        Action<GameObject> act2;

        public FlexClick( Action<GameObject> act, Action<GameObject>act2 = null)
        {
            this.act = act;
            this.act2 = act2;
        }
        public void OnLeftDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnLeftUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnRightDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnRightUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnLeftClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // act must be non-null, since it is invoked without a check.
            act.Invoke(eventData.pointerPress);
        }

        public void OnRightClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (act2 != null)
                act2.Invoke(eventData.pointerPress);
        }

        public void OnDoubleClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public bool IsHandlesDoubleClick()
        {
            return false;
        }

        public bool IsHandlesRightClick()
        {
            return false;
        }
    }
}
