// Stand-in for Master Audio (DarkTonic.MasterAudio): sound calls and playlist controllers as plain state; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>Sound groups live in the scene's MasterAudio object; with no audio here no sound is played.</summary>
    public class MasterAudio : MonoBehaviour
    {
        public static void PlaySound(string sType, float volumePercentage = 1f)
        {
        }

        public static void PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f)
        {
        }

        /// <summary>False: no sound was played.</summary>
        public static bool PlaySoundAndForget(string sType)
        {
            return false;
        }

        public static void StopAllPlaylists()
        {
            foreach (PlaylistController p in PlaylistController.instances.ToArray())
            {
                if (p != null)
                {
                    p.IsPlaying = false;
                    p.IsPaused = false;
                }
            }
        }
    }

    public class PlaylistController : MonoBehaviour
    {
        internal static readonly List<PlaylistController> instances = new List<PlaylistController>();

        public float PlaylistVolume { get; set; } = 1f;
        public string CurrentPlaylistName { get; private set; }
        public bool IsPlaying { get; internal set; }
        public bool IsPaused { get; internal set; }

        void Awake()
        {
            instances.Add(this);
        }

        void OnDestroy()
        {
            instances.Remove(this);
        }

        /// <summary>The controller whose object has this name; a new one is made in the scene when none is live.</summary>
        public static PlaylistController InstanceByName(string playlistControllerName, bool errorIfNotFound = true)
        {
            instances.RemoveAll(p => p == null);
            PlaylistController found = instances.Find(p => p.name == playlistControllerName);
            if (found == null)
            {
                found = new GameObject(playlistControllerName).AddComponent<PlaylistController>();
                if (!instances.Contains(found)) instances.Add(found);
            }
            return found;
        }

        public void StartPlaylist(string playlistName)
        {
            CurrentPlaylistName = playlistName;
            IsPlaying = true;
            IsPaused = false;
        }

        public void PausePlaylist()
        {
            IsPaused = true;
        }

        public void UnpausePlaylist()
        {
            IsPaused = false;
        }
    }
}
