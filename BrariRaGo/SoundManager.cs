using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
namespace BrariRa.Go
{
    public class SoundManager
    {
        /// <summary>
        /// This is null until CreateSoundManager runs, so every call through Instance before then
        /// fails.
        /// </summary>
        public static SoundManager Instance = null;

        private static Dictionary<Bgm, string> bgmCueNames;
        private static Dictionary<SoundFX, string> fxCueNames;

        static SoundManager()
        {
            bgmCueNames = new Dictionary<Bgm, string>(2);
            bgmCueNames.Add(Bgm.MenuAndLobby, "LobbyBGM");
            bgmCueNames.Add(Bgm.Game, "PlayingBgm");

            fxCueNames = new Dictionary<SoundFX, string>(12);
            fxCueNames.Add(SoundFX.StoneCapture, "StoneKill");
            fxCueNames.Add(SoundFX.StonePlace, "StonePlace");
            fxCueNames.Add(SoundFX.MultiStoneKill, "MultiKill");
            fxCueNames.Add(SoundFX.GenericErrorSound, "GenericError");
            fxCueNames.Add(SoundFX.FormationSelection, "FormationSelectOn");
            fxCueNames.Add(SoundFX.IllegalMove, "PauseGame");
            fxCueNames.Add(SoundFX.GameOver, "GameOver");
            fxCueNames.Add(SoundFX.MenuNavigate, "TitleScreenNavigate");
            fxCueNames.Add(SoundFX.MenuSelect, "SelectPlayGame");
            fxCueNames.Add(SoundFX.Pause, "PauseGame");
            fxCueNames.Add(SoundFX.IntroReticle, "IntroReticle");
            fxCueNames.Add(SoundFX.IntroWhooshing, "Whooshing");
            fxCueNames.Add(SoundFX.InvitePlayer, "InvitePlayer");
        }

        /// <summary>
        /// Each call builds a new engine and new banks and replaces Instance.
        /// </summary>
        public static void CreateSoundManager(string settingsFile, string soundBankFile, string waveBankFile)
        {
            Instance = new SoundManager(settingsFile, soundBankFile, waveBankFile);
        }

        private AudioEngine audioEngine;        //Xact related variables
        private SoundBank soundBank;            //
        private WaveBank waveBank;              //

        private List<Cue> activeCues = new List<Cue>(); //A list of cues that are currently playing, used to back up and restart after pause

        private bool bgmReadyToPlay; //A flag that is high if Play() has been called, but the music hasn't started yet due to Media.GameHasControl and StopBGM() has not been called.
        
        private BgmState bgmState;              //A variable describing how the current bgm began, and what it should do at the end of an
                                                //intro, or what its last state was, playing or paused
        private BgmState previousState;         //Previously mentioned variable, used for back-up after a pause by resuming BGM changes its state to previousState
        private Cue currentBgmCue;              //The active tune. Can be in an intro, looping, paused, stopping, stopped, preparing, or prepared state
        private Bgm currentBgm;

        private SoundManager(string settingsFile, string soundBankFile, string waveBankFile)
        {
            // The engine must exist first because both banks are created against it.
            audioEngine = new AudioEngine(settingsFile);
            soundBank = new SoundBank(audioEngine, soundBankFile);
            waveBank = new WaveBank(audioEngine, waveBankFile);

            bgmState = BgmState.NoBgm;
        }

        /// <summary>
        /// Effects timing functions
        /// </summary>
        public void PauseFX()
        {
            for (int i = 0; i < activeCues.Count; i++)
            {
                if (activeCues[i].IsPlaying)
                {
                    activeCues[i].Pause();
                }
            }
        }

        /// <summary>
        /// Stops a playing effect and eliminates it from the list
        /// </summary>
        public void StopFX()
        {
            for (int i = 0; i < activeCues.Count; i++)
            {
                if (activeCues[i].IsPlaying || activeCues[i].IsPaused)
                {
                    activeCues[i].Stop(AudioStopOptions.Immediate);
                }
            }
            activeCues.Clear();
        }

        public void ResumeFX()
        {
            for (int i = 0; i < activeCues.Count; i++)
            {
                if (activeCues[i].IsPaused)
                {
                    activeCues[i].Resume();
                }
            }
        }

        /// <summary>
        /// The cue is not added to activeCues, so PauseFX, ResumeFX and StopFX never reach it.
        /// </summary>
        public void PlayUninterruptibleFX(SoundFX fx)
        {
            Cue returnCue = soundBank.GetCue(fxCueNames[fx]);

            returnCue.Play();
        }


        /// <summary>
        /// Update the SoundManager
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // XACT only advances cues when the engine is updated, so this must run every frame.
            audioEngine.Update();

            // Walking backwards keeps removals from shifting entries not yet visited. A cue that
            // is neither paused nor playing has finished.
            for (int i = activeCues.Count - 1; i >= 0; i--)
            {
                if (!activeCues[i].IsPaused && !activeCues[i].IsPlaying)
                {
                    activeCues.Remove(activeCues[i]);
                }
            }

            if (!Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
            {
                StopBgm();
                // This is set after StopBgm, which clears it, so the music restarts once the game
                // regains control of playback.
                bgmReadyToPlay = true;
                return;
            }

            if (bgmState == BgmState.Intro)
            {
                // A stopped XACT cue cannot be played again, so a fresh one is fetched by the same
                // name and left looping.
                if (currentBgmCue.IsStopped)
                {
                    currentBgmCue = soundBank.GetCue(currentBgmCue.Name);
                    bgmState = BgmState.Looping;
                    currentBgmCue.Play();
                }
            }
            else if(bgmReadyToPlay && bgmState == BgmState.NoBgm)
            {
                // A restart after regaining control always assumes the track has an intro.
                PlayBgm(currentBgm, true);
            }


           
        }

        /// <summary>
        /// Starts playing the BGM. Specify intro exists or not. Playing a new bgm will stop an old one.
        /// </summary>
        /// <param name="bgm"></param>
        /// <param name="hasIntro"></param>
        public void PlayBgm(Bgm bgm, bool hasIntro)
        {
            if (currentBgmCue != null)
            {
                StopBgm();
            }

            bgmReadyToPlay = true;
            // currentBgm is assigned inside the lookup so Update can replay the same track later.
            // A Bgm missing from bgmCueNames throws here.
            currentBgmCue = soundBank.GetCue(bgmCueNames[(currentBgm = bgm)]);
            bgmState = hasIntro ? BgmState.Intro : BgmState.Looping;
            currentBgmCue.Play();
        }

        public void PauseBgm()
        {
            if (!IsBgmPlaying) return;

            // previousState lets ResumeBgm return to Intro or Looping, so an intro still hands
            // over to the loop after a pause.
            previousState = bgmState;
            bgmState = BgmState.Paused;
            currentBgmCue.Pause();
        }

        public bool IsBgmPlaying
        {
            get
            {
                return currentBgmCue != null && !currentBgmCue.IsStopped && !currentBgmCue.IsPaused;
            }
        }

        public void ResumeBgm()
        {
            if (currentBgmCue == null || !currentBgmCue.IsPaused) return;

            bgmState = previousState;
            currentBgmCue.Resume();
        }

        /// <summary>
        /// Stops the currently playing BGM. If an intro exists, it will stop the looping BGM. 
        /// Otherwise, it will go to the next state.
        /// </summary>
        public void StopBgm()
        {
            //Don't do anything if there is no BGM.
            if (currentBgmCue == null || currentBgmCue.IsStopped) return;

            bgmReadyToPlay = false;
            if (bgmState == BgmState.Intro) //If the bgm has an intro, stop the looping cue.
            {
                currentBgmCue.Stop(AudioStopOptions.Immediate);
                currentBgmCue = soundBank.GetCue(currentBgmCue.Name);
                currentBgmCue.Play();
            }

            bgmState = BgmState.NoBgm;
            currentBgmCue.Stop(AudioStopOptions.Immediate);
            // A null cue makes IsBgmPlaying false and lets PlayBgm skip stopping.
            currentBgmCue = null;
        }

        public void PlayFX(SoundFX fx)
        {
            Cue returnCue = soundBank.GetCue(fxCueNames[fx]);
            // The cue is tracked so the pause, resume and stop calls reach it. Update drops it
            // once it finishes.
            activeCues.Add(returnCue);

            returnCue.Play();
        }

        /// <summary>
        /// Describes how the bgm was started.
        /// 
        /// </summary>
        private enum BgmState
        {
            NoBgm,
            Paused,
            /// <summary>
            /// In Intro, when the cue stops, Update replaces it with a new looping cue.
            /// </summary>
            Intro,
            Looping
        }
    }
}
