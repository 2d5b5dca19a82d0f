/*
 * Lazily built singleton that wraps MasterAudio for the game's music and sound effects. Two flags,
 * read from PlayerPrefs when the instance is created, gate playback: isPlaySound for one-shot and
 * positional effects, and isPlayMusic for resuming and switching playlists. Effects are addressed
 * by the sound names in the public static strings. Music goes through a playlist controller found
 * by name and switches between a home playlist and an in-game playlist according to the private
 * isPlayMusicHome flag. Enemy deaths and castle hits map a number to one of these names.
 */
using DarkTonic.MasterAudio;
using solrezo.Character;
using UnityEngine;

namespace solrezo
{
    public class SoundManager
    {
        private static SoundManager instance;
        /// <summary>
        /// Both flags start enabled and are then overwritten from PlayerPrefs in GetInstance. A
        /// stored 1 means on, any other value means off, and a missing key counts as on.
        /// </summary>
        public bool isPlayMusic = true;

        public bool isPlaySound = true;

        /// <summary>
        /// Sound names passed as-is to MasterAudio. Each one has to match a sound configured there
        /// exactly, including spaces and letter case.
        /// </summary>
        public static string ButtonClick = "button_click";

        public static string EndPieceSound = "Shuffer";

        public static string PieacePick = "PieacePick";

        public static string OnBottom = "on_bottom";

        public static string StarExplore = "StarExplore";

        public static string LevelFinish = "levelFinish";

        public static string LevelReplay = "replay";

        public static string PieaceSelect = "select_piece";

        public static string Shoot_test = "Hand2";

        public static string Enemy_Normal_Move = "foot_step";

        public static string Arrow_Shoot = "arrow_shoot";

        public static string EnterGame = "Enter_game_Sfx";

        public static string Back = "Back";

        public static string BeingHit = "beinghit";

        public static string BonusVideo = "BonusVideo";

        public static string Buy = "buy";

        public static string Change_tab = "Change_tab";

        public static string Close_screen_sfx = "Close_screen_sfx";

        public static string Close_sfx = "Close_sfx";

        public static string CoinInGame = "Coins ingame";

        public static string CollectReward = "Collect reward";

        public static string Craft_Hit_sfx = "craft_hit_sfx";

        public static string Craft_sfx = "Craft_sfx";

        public static string Equip_Ally_sfx = "Equip_Ally_sfx";

        public static string Equip_sfx = "Equip_sfx";

        public static string EvolutionSound = "Evolution Sound";

        public static string Failed_Equip_sfx = "Failed_Equip_sfx";

        public static string Hero_01_attack_sfx = "hero_01_attack_sfx";
        public static string LevelUpItem = "Level up item";

        public static string OpenBox = "Open box";

        public static string Open_Screen_sfx = "Open_Screen_sfx";

        public static string Raid = "Raid";

        public static string Sell = "Sell";

        public static string skill_1_02 = "skill 1_ 02";

        public static string YouLose = "You Lose (3)";

        public static string YouWin = "You Win (5)";
        //Enemy die sound
        public static string GnollDie = "Gnom die";
        public static string CastleHit1 = "rock_impact_small_hit_01";
        public static string CastleHit2 = "rock_impact_small_hit_02";
        public static string CastleHit3 = "rock_impact_small_hit_03";
        public static string Thorn_Attack = "Thorn attack";
        public static string Thorn_Die = "thorn die";
        public static string TurtleDie = "Tutle die";
        public static string VultureDie = "Vulture die";
        public static string WolfDie = "wolf die";
        public static string BanditDie = "Bandit die";
        public static string FrogDie = "Frog die";
        public static string GargoyleDie = "Gargoyle die";
        public static string GhoulDie = "Ghoul die";
        public static string GiantBatDie = "Giant bat die";
        public static string GiantSpider = "Giant spider";
        public static string GoblinDie = "Goblin die";
        public static string HarpydDie = "harpy die";
        public static string LizardRiderDie = "lizard_rider die";
        public static string OrcdDie = "Orc die";
        public static string OrcRiderDie = "orc rider die";
        public static string SandWariordDie = "sand warior die";
        public static string SnakeDie = "snake_die";
        public static string Shadow_Archer = "shadow archer";

        /// <summary>
        /// False on a fresh instance, so the music state counts as in-game until
        /// PlayBackgroundMusicOutGame runs.
        /// </summary>
        private bool isPlayMusicHome;
        /// <summary>
        /// Running count of castle hit sounds, used to rotate through the three hit clips.
        /// </summary>
        private int numbCastlAttack;

        public static SoundManager GetInstance()
        {
            if (instance == null)
            {
                instance = new SoundManager();
                instance.isPlayMusic = PlayerPrefs.GetInt("music_enabled", 1) == 1;
                instance.isPlaySound = PlayerPrefs.GetInt("sound_enabled", 1) == 1;
            }
            return instance;
        }

       
        /// <summary>
        /// Restarts whichever playlist matches isPlayMusicHome. Home music gets full volume, set
        /// before it starts; in-game music gets half volume, set after it starts. Unlike
        /// ResumeSound and the switch methods, there is no isPlayMusic check here.
        /// </summary>
        public void PlayBgMusic()
        {
            if (isPlayMusicHome)
            {
                // The controller is looked up by the name "PlaylistController" on every call
                // rather than stored.
                PlaylistController.InstanceByName("PlaylistController", true).PlaylistVolume = 1;
                PlaylistController.InstanceByName("PlaylistController", true).StartPlaylist("HomeMusic");
            }
            else
            {
                PlaylistController.InstanceByName("PlaylistController", true).StartPlaylist("InGameMusic");
                PlaylistController.InstanceByName("PlaylistController", true).PlaylistVolume = 0.5f;
            }
        }

        /// <summary>
        /// Pauses the playlist whatever the flags say. ResumeSound only unpauses when music is
        /// enabled, so disabled music stays paused after a resume.
        /// </summary>
        public void PauseSound()
        {
            PlaylistController.InstanceByName("PlaylistController", true).PausePlaylist();
        }

        public void ResumeSound()
        {
            if (isPlayMusic)
            {
                PlaylistController.InstanceByName("PlaylistController", true).UnpausePlaylist();
            }
        }

        /// <summary>
        /// Each effect method below checks isPlaySound first, so turning sound off silences effects
        /// without touching the music.
        /// </summary>
        public void PlayButtonClick()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(ButtonClick);
            }
        }

        public void PlayEndPieceSound()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(EndPieceSound);
            }
        }

        public void PlaysoundPiecePick()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(PieacePick);
            }
        }

        public void PlaysoundOnBottom()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(OnBottom);
            }
        }

        public void PlaysoundLevelFinish()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(LevelFinish);
            }
        }

        public void PlaysoundStarExplore()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(StarExplore);
            }
        }

        public void PlaysoundLevelReplay()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(LevelReplay);
            }
        }

        public void PlaysoundSelectPieace()
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySoundAndForget(PieaceSelect);
            }
        }        

        /// <summary>
        /// Chooses a positional attack sound at half volume from the hero's character type. A null
        /// hero, or a type other than Archer, Magic or Knight, plays nothing.
        /// </summary>
        public void PlaySoundShoot(CharacterModel curHero, Transform trans)
        {
            if (isPlaySound && curHero != null)
            {
                switch (curHero.characterTypes)
                {
                    case CharacterType.Archer:
                        MasterAudio.PlaySound3DAtTransform(Hero_01_attack_sfx, trans, 0.5f);
                        break;
                    case CharacterType.Magic:
                        MasterAudio.PlaySound3DAtTransform("frostimpact", trans, 0.5f);
                        break;
                    case CharacterType.Knight:
                        MasterAudio.PlaySound3DAtTransform("Seraph", trans, 0.5f);
                        break;
                }
            }
        }


        /// <summary>
        /// Footstep played at the transform's position, with no volume argument passed.
        /// </summary>
        public void PlaySoundEnemyMove(Transform trans)
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySound3DAtTransform(Enemy_Normal_Move, trans);
            }
        }

        /// <summary>
        /// General entry point for any sound name, played without position at the given volume.
        /// </summary>
        public void PlaySound(string sound, float volume = 1f)
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySound(sound, volume);
            }
        }
        public void PlaySoundWithLoop(string sound, int numbloop = 1)
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySound(sound);
            }
        }
        /// <summary>
        /// Positional version that plays the named sound at the transform's location.
        /// </summary>
        public void PlaySoundAtPoint(string sound, Transform trans, float volume = 1f)
        {
            if (isPlaySound)
            {
                MasterAudio.PlaySound3DAtTransform(sound, trans, volume);
            }
        }

        /// <summary>
        /// Switches to home music only when music is on and the in-game playlist is current; the
        /// flag check keeps repeated calls from restarting the home playlist. All playlists are
        /// stopped first so the two never overlap.
        /// </summary>
        public void PlayBackgroundMusicOutGame()
        {
            if (isPlayMusic && isPlayMusicHome == false)
            {
                isPlayMusicHome = true;
                MasterAudio.StopAllPlaylists();
                PlaylistController.InstanceByName("PlaylistController", true).StartPlaylist("HomeMusic");

            }
        }

        /// <summary>
        /// Mirror of PlayBackgroundMusicOutGame. While music is disabled neither switch runs, so
        /// isPlayMusicHome keeps its old value.
        /// </summary>
        public void PlayBackgroundMusicInGame()
        {
            if (isPlayMusic && isPlayMusicHome == true)
            {
                isPlayMusicHome = false;
                MasterAudio.StopAllPlaylists();
                PlaylistController.InstanceByName("PlaylistController", true).StartPlaylist("InGameMusic");
            }
        }
        public void PlaySoundCastleAttack()
        {
            // The counter only moves while sound is enabled.
            if (isPlaySound) { 
            numbCastlAttack++;
            // Maps the counter to 1 to 3 after incrementing it, so calls cycle through hit 2, hit
            // 3, hit 1: the first call makes the counter 1, and 1 % 3 + 1 = 2.
            switch (numbCastlAttack % 3 + 1)
            {
                case 1:
                    MasterAudio.PlaySound(CastleHit1);
                    break;
                case 2:
                    MasterAudio.PlaySound(CastleHit2);
                    break;
                case 3:
                    MasterAudio.PlaySound(CastleHit3);
                    break;
            }
            }
       
        }
        /// <summary>
        /// Plays a positional death sound at half volume for enemy ids 1 to 20. Ids 18 and 19 share
        /// the orc rider sound, and any other id plays nothing.
        /// </summary>
        public void PlaySoundEnemyDie(int enemyID, Transform trans)
        {
            if (isPlaySound)
            {
                switch (enemyID)
                {
                    case 1:
                        MasterAudio.PlaySound3DAtTransform(GnollDie, trans, 0.5f);
                        break;
                    case 2:
                        MasterAudio.PlaySound3DAtTransform(Thorn_Die, trans, 0.5f);
                        break;
                    case 3:
                        MasterAudio.PlaySound3DAtTransform(TurtleDie, trans, 0.5f);
                        break;
                    case 4:
                        MasterAudio.PlaySound3DAtTransform(WolfDie, trans, 0.5f);
                        break;
                    case 5:
                        MasterAudio.PlaySound3DAtTransform(VultureDie, trans, 0.5f);
                        break;
                    case 6:
                        MasterAudio.PlaySound3DAtTransform(GiantSpider, trans, 0.5f);
                        break;
                    case 7:
                        MasterAudio.PlaySound3DAtTransform(GargoyleDie, trans, 0.5f);
                        break;
                    case 8:
                        MasterAudio.PlaySound3DAtTransform(FrogDie, trans, 0.5f);
                        break;
                    case 9:
                        MasterAudio.PlaySound3DAtTransform(SnakeDie, trans, 0.5f);
                        break;
                    case 10:
                        MasterAudio.PlaySound3DAtTransform(GhoulDie, trans, 0.5f);
                        break;
                    case 11:
                        MasterAudio.PlaySound3DAtTransform(BanditDie, trans, 0.5f);
                        break;
                    case 12:
                        MasterAudio.PlaySound3DAtTransform(HarpydDie, trans, 0.5f);
                        break;
                    case 13:
                        MasterAudio.PlaySound3DAtTransform(Shadow_Archer, trans, 0.5f);
                        break;
                    case 14:
                        MasterAudio.PlaySound3DAtTransform(SandWariordDie, trans, 0.5f);
                        break;
                    case 15:
                        MasterAudio.PlaySound3DAtTransform(LizardRiderDie, trans, 0.5f);
                        break;
                    case 16:
                        MasterAudio.PlaySound3DAtTransform(GoblinDie, trans, 0.5f);
                        break;
                    case 17:
                        MasterAudio.PlaySound3DAtTransform(OrcdDie, trans, 0.5f);
                        break;
                    case 18:
                        MasterAudio.PlaySound3DAtTransform(OrcRiderDie, trans, 0.5f);
                        break;
                    case 19:
                        MasterAudio.PlaySound3DAtTransform(OrcRiderDie, trans, 0.5f);
                        break;
                    case 20:
                        MasterAudio.PlaySound3DAtTransform(GiantBatDie, trans, 0.5f);
                        break;
                }
            }
        }
    }
}
