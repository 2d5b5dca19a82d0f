/*
 * Records whether the player is holding a touch on the game area, exposed through a static
 * instance that Start assigns. MainHeroIngame.Attack drops normal attacks while the flag is true.
 */
using UnityEngine;

namespace solrezo.BaseController
{
	public class InGameAreaClick : MonoBehaviour {

	    private static InGameAreaClick instance;
        public bool isHoldDown = false;

        /// <summary>
        /// Returns null until some instance's Start has run, so callers reading isHoldDown through
        /// it need that to have happened.
        /// </summary>
        public static InGameAreaClick GetInstance()
	    {
	        return instance;
	    }
	    // Use this for initialization
	    void Start () {
	        instance = this;
	    }

        public void OnHoldDownTouch(){
            isHoldDown = true;
        }
        
        public void OnReleaseTouch(){
            isHoldDown = false;
        }

	}
}
