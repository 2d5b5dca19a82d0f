/*
 * Marker subclass of HeroEventDetail with only inherited behaviour.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class Skill3StartEvent : HeroEventDetail
    {
       
    }
}
