/*
 * Marker subclass of HeroEventDetail; it relies wholly on the inherited event handling.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class Skill1StartEvent : HeroEventDetail
    {
    }
}
