/*
 * Listens for one named Spine animation event and reacts each time it fires. Start resolves
 * eventName to its EventData and subscribes to the skeleton's AnimationState Event callback. Each
 * matching event invokes eventAction, then restarts a delayed coroutine that can switch eventObj
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.Events;

namespace solrezo.hero
{
    public class HeroEventDetail : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skeletonAnimation;
        [SpineEvent("", "skeletonAnimation", true, true)] public string eventName;
        [SerializeField] private float delayTime;
        [SerializeField] private GameObject eventObj;
        [SerializeField] private bool eventShow = false;

        public UnityEvent eventAction;

        private EventData eventData;
        private IEnumerator _ShowEventDetail;

        void OnValidate()
        {
            if (skeletonAnimation == null)
            {
                skeletonAnimation = GetComponent<SkeletonAnimation>();
            }
        }

        void Start()
        {
            if (skeletonAnimation == null)
            {
                skeletonAnimation = GetComponent<SkeletonAnimation>();
            }
            // Without a SkeletonAnimation or a valid skeleton, the component never subscribes and
            // does nothing.
            if (skeletonAnimation == null)
            {
                return;
            }

            // Initialize(false) builds the skeleton only if needed, so Skeleton.Data and
            // AnimationState exist before they are read below.
            skeletonAnimation.Initialize(false);
            if (!skeletonAnimation.valid)
            {
                return;
            }

            eventData = skeletonAnimation.Skeleton.Data.FindEvent(eventName);

            skeletonAnimation.AnimationState.Event += HandleAnimationStateEvent;
        }

        void HandleAnimationStateEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // The event is matched by comparing its EventData by reference with the one resolved
            // in Start, so only the configured event triggers.
            if (eventData == e.Data)
            {
                if (eventAction != null)
                {
                    eventAction.Invoke();
                }

                // A repeated event cancels the pending delay, so eventObj appears delayTime after
                // the latest occurrence.
                if (_ShowEventDetail != null)
                {
                    StopCoroutine(_ShowEventDetail);
                }

                _ShowEventDetail = ShowEventDetail();
                StartCoroutine(_ShowEventDetail);
            }
        }

        IEnumerator ShowEventDetail()
        {
            // The delay is in animation time: delayTime 0.4 with TimeScale 2 waits 0.2 s.
            yield return new WaitForSeconds(delayTime / skeletonAnimation.AnimationState.TimeScale);
            if (eventShow && eventObj != null)
            {
                eventObj.SetActive(true);
            }
        }
    }
}
