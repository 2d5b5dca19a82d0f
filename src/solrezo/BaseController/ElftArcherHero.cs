/*
 * Adds nothing to SupportHeroInGameController; the archer runs on its inherited behavior
 * unchanged.
 */
using solrezo.enemy;
using PathologicalGames;
using UnityEngine;
namespace solrezo.BaseController{
    public class ElftArcherHero: SupportHeroInGameController{
    }
}
