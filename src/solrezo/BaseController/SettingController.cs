/*
 * Backs the settings popup: sound, music, frame-rate and notification toggles, the skill-area side
 * switch, and showing or copying the stored push token. Each choice is written to PlayerPrefs
 * under its own key and applied at once where a live manager exists. Start loads stored state into
 * the controls and attaches listeners; OnEnable refreshes only the skill-area label, each time the
 * panel reappears.
 */
using DarkTonic.MasterAudio;
using Solrezo.Base;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace solrezo.BaseController
{
    public class SettingController : MonoBehaviour
    {
        [SerializeField]
        private Toggle _tgSound;

        [SerializeField]
        private Toggle _tgMusic;

        [SerializeField]
        private Button _btnSkillArea;

        [SerializeField]
        private TMP_Text _txtSkillArea;

        [SerializeField]
        private TMP_Text _txtVersion;

        [SerializeField]
        [Space(5f)]
        private Toggle _toggleFrameRate;
        [SerializeField]
        private Toggle _toggleReviceNotification;
        [SerializeField]
        public GameObject popupAlert;

        private void OnEnable()
        {
            UpdateSkillAreaButton();
        }

        private void Start()
        {
            UpdateFrameRateStatus();
            _btnSkillArea.onClick.AddListener(OnButtonSkillAreaClicked);
            _tgSound.isOn = SoundManager.GetInstance().isPlaySound;
            _tgMusic.isOn = SoundManager.GetInstance().isPlayMusic;
            _txtVersion.text = string.Format("Version: {0}", Application.version);

            // The notification toggle is optional; when present it defaults to on (stored 1), and
            // its listeners are replaced so only this handler remains.
            if (_toggleReviceNotification != null)
            {
                _toggleReviceNotification.isOn = PlayerPrefs.GetInt(PlayerPreferDefined.REVICE_LOCAL_NOTIFICATION, 1) > 0;
                _toggleReviceNotification.onValueChanged.RemoveAllListeners();
                _toggleReviceNotification.onValueChanged.AddListener(delegate
                {
                    OnToggleReviceNotification(_toggleFrameRate);
                });
            }
        }

        /// <summary>
        /// Reads _toggleReviceNotification directly rather than the argument, storing 1 for on and
        /// 0 for off.
        /// </summary>
        public void OnToggleReviceNotification(Toggle toggle)
        {
            if (_toggleReviceNotification.isOn)
            {
                PlayerPrefs.SetInt(PlayerPreferDefined.REVICE_LOCAL_NOTIFICATION, 1);
            }
            else
            {
                PlayerPrefs.SetInt(PlayerPreferDefined.REVICE_LOCAL_NOTIFICATION, 0);
            }
            PlayerPrefs.Save();
        }

        public void CloseAction()
        {
            GamePopupController.GetInstance().ClosePopup();
        }

        /// <summary>
        /// Flips the SoundManager flag instead of reading the toggle, then sets the toggle from the
        /// flag, so the control ends up matching the stored state.
        /// </summary>
        public void OnChangeSound()
        {
            SoundManager.GetInstance().isPlaySound = !SoundManager.GetInstance().isPlaySound;
            PlayerPrefs.SetInt("sound_enabled", (SoundManager.GetInstance().isPlaySound ? 1 : 0));
            PlayerPrefs.Save();
            SoundManager.GetInstance().PlayButtonClick();
            _tgSound.isOn = SoundManager.GetInstance().isPlaySound;
        }

        /// <summary>
        /// Same flip-and-resync pattern as sound; turning music off stops all MasterAudio
        /// playlists, and turning it on restarts background music through SoundManager.
        /// </summary>
        public void OnChangeMusic()
        {
            SoundManager.GetInstance().isPlayMusic = !SoundManager.GetInstance().isPlayMusic;
            PlayerPrefs.SetInt("music_enabled", (SoundManager.GetInstance().isPlayMusic ? 1 : 0));
            PlayerPrefs.Save();
            if (!SoundManager.GetInstance().isPlayMusic)
            {
                MasterAudio.StopAllPlaylists();
            }
            else
            {
                SoundManager.GetInstance().PlayBgMusic();
            }
            SoundManager.GetInstance().PlayButtonClick();
            _tgMusic.isOn = SoundManager.GetInstance().isPlayMusic;
        }

        private void UpdateSkillAreaButton()
        {
            // A stored 0 (the default) reads as Right; any other value reads as Left.
            _txtSkillArea.text = ((PlayerPrefs.GetInt("SKILL_AREA", 0) != 0) ? "Left" : "Right");
        }

        /// <summary>
        /// Prefers the live HomeController's flag; without one it falls back to the stored value,
        /// which defaults to high.
        /// </summary>
        private void UpdateFrameRateStatus()
        {
            HomeController instance = HomeController.GetInstance();
            if (instance != null)
            {
                _toggleFrameRate.isOn = instance.HighFrameRate;
            }
            else
            {
                _toggleFrameRate.isOn = PlayerPrefs.GetInt("HIGH_FRAME_RATE", 1) == 1;
            }
            _toggleFrameRate.onValueChanged.RemoveAllListeners();
            _toggleFrameRate.onValueChanged.AddListener(delegate
            {
                OnToggleFrameRateChanged(_toggleFrameRate);
            });
        }

        /// <summary>
        /// Applies the choice at once: 60 fps when on, 30 when off. Unlike the other handlers, it
        /// does not call PlayerPrefs.Save.
        /// </summary>
        public void OnToggleFrameRateChanged(Toggle toggle)
        {
            if (_toggleFrameRate.isOn)
            {
                PlayerPrefs.SetInt("HIGH_FRAME_RATE", 1);
                Application.targetFrameRate = 60;
            }
            else
            {
                PlayerPrefs.SetInt("HIGH_FRAME_RATE", 0);
                Application.targetFrameRate = 30;
            }
        }

        private void OnButtonSkillAreaClicked()
        {
            // isRight is true when the stored side is 0; the new value is its opposite, so 0
            // becomes 1 and any other value becomes 0. The in-game skill UI refreshes only when a
            // GamePlayController exists.
            bool isRight = PlayerPrefs.GetInt("SKILL_AREA", 0) == 0;
            PlayerPrefs.SetInt("SKILL_AREA", isRight ? 1 : 0);
            UpdateSkillAreaButton();
            if (GamePlayController.GetInstance() != null)
            {
                GamePlayController.GetInstance().UpdateSkillUI();
            }
            PlayerPrefs.Save();
        }

        public void FbAction()
        {
            Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
        }

        /// <summary>
        /// A temporary IMGUI TextEditor puts the text on the system clipboard.
        /// </summary>
        public void CopyToClipboard(string s)
        {
            TextEditor textEditor = new TextEditor();
            textEditor.text = s;
            textEditor.SelectAll();
            textEditor.Copy();
        }

        /// <summary>
        /// With no stored token, it only warns when there is no internet connection; otherwise it
        /// does nothing.
        /// </summary>
        public void InfoAction()
        {
            string @string = PlayerPrefs.GetString("PushToken", "");
            if (@string.Length > 0)
            {
                popupAlert.GetComponent<PopupController>().ShowPopup();
                popupAlert.GetComponent<AlertController>().ShowAlert("Game Token", @string);
            }
            else if (!MPHelper.checkInternetAvail())
            {
                MainController.GetInstance().ShowAlert("", "Please check your internet connection");
            }
        }

        public void CopyToken()
        {
            string @string = PlayerPrefs.GetString("PushToken", "");
            CopyToClipboard(@string);
        }
    }
}
