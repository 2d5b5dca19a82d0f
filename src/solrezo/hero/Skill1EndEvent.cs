/*
 * Marker subclass of HeroEventDetail with no members of its own.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class Skill1EndEvent : HeroEventDetail
    {
       
    }
}
