/*
 * While the left mouse button is held, moves this object to the pointer's world position and
 * reports it through onMoveHeroDelegate; on release it hides itself and reports the final position
 * through endMoveHeroDelegate.
 */
using UnityEngine;

namespace solrezo.Character
{
	public class MoveHeroUI : MonoBehaviour
	{
		public delegate void OnMoveHero(Vector2 pos);
		public OnMoveHero onMoveHeroDelegate;

		public delegate void EndMoveHero(Vector2 pos);
		public EndMoveHero endMoveHeroDelegate;


		void Update ()
		{
			if (Input.GetMouseButton(0))
			{
				Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				transform.position = pos;

				onMoveHeroDelegate(pos);
			}

			if (Input.GetMouseButtonUp(0))
			{
				gameObject.SetActive(false);

				//end move hero
				Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				endMoveHeroDelegate(pos);
			}
		}
	}
}
