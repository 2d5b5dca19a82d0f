/*
 * Component whose OnEnable is empty, so it adds no behaviour.
 */
using UnityEngine;

namespace solrezo.BaseController
{
	public class StunController : MonoBehaviour
	{
		private void OnEnable()
		{
		}
	}
}
