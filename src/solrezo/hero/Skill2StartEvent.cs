/*
 * Marker subclass of HeroEventDetail, adding no fields or methods.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class Skill2StartEvent : HeroEventDetail
    {
       
    }
}
