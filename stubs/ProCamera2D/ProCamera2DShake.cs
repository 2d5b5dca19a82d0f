// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): the shake extension with its presets; no camera moves.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ShakePreset : ScriptableObject
    {
    }

    public class ProCamera2DShake : MonoBehaviour
    {
        static ProCamera2DShake instance;
        public List<ShakePreset> ShakePresets = new List<ShakePreset>();

        /// <summary>The one in the scene; a new one (with no presets) is made when none is live.</summary>
        public static ProCamera2DShake Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<ProCamera2DShake>();
                if (instance == null)
                {
                    instance = new GameObject("ProCamera2DShake").AddComponent<ProCamera2DShake>();
                }
                return instance;
            }
        }

        public void Shake(ShakePreset preset)
        {
            // Shaking moves only the rendered camera, which does not exist here.
        }

        public void Shake(string presetName)
        {
            ShakePreset preset = ShakePresets.Find(p => p != null && p.name == presetName);
            if (preset == null)
            {
                Debug.LogWarning("ProCamera2DShake: no shake preset named " + presetName);
                return;
            }
            Shake(preset);
        }
    }
}
