/*
 * Marker subclass of HeroEventDetail; its behaviour is entirely inherited.
 */
using UnityEngine;

namespace solrezo.hero
{
    public class MoveEndEvent : HeroEventDetail
    {
       
    }
}
