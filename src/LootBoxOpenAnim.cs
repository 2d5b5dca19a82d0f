/*
 * An animator state behaviour that overrides no callbacks.
 */
using UnityEngine;

public class LootBoxOpenAnim : StateMachineBehaviour
{
}
