/*
 * Declares a Unity MonoBehaviour component that has no members of its own.
 */
using UnityEngine;

namespace GameManager.Ads
{
	public class GoogleAdmobInterstitial : MonoBehaviour
	{
	}
}
