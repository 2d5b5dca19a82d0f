/*
 * Marker subclass of HeroEventDetail; it adds nothing to the inherited event handling.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class AttackStartEvent : HeroEventDetail
    {
    }
}
