/*
 * A support hero that adds nothing to SupportHeroInGameController's shared behaviour.
 */
using UnityEngine;

namespace solrezo.BaseController
{
    public class IceMageHero : SupportHeroInGameController
    {

    }
}
