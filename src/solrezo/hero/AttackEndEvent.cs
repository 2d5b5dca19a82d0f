/*
 * Marker subclass of HeroEventDetail; all Spine event handling is inherited unchanged.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class AttackEndEvent : HeroEventDetail
    {
       
    }
}
