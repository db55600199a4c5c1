// Stand-in for XELibrary4's SoundManager (the XELibrary4 game-framework library cannot be had
// here), which played the cues of an XACT project. Here each cue is a MonoGame SoundEffect loaded
// from content as "<audioName>/<cue>"; cues whose name ends in "Music" are in the category "Music",
// the others in "Default".
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace XELibrary4
{
    public class SoundManager : GameComponent
    {
        private readonly string audioName;
        private readonly Dictionary<string, SoundEffect> effects = new Dictionary<string, SoundEffect>();
        private readonly List<KeyValuePair<string, SoundEffectInstance>> playing =
            new List<KeyValuePair<string, SoundEffectInstance>>();
        private readonly Dictionary<string, float> volumes = new Dictionary<string, float>
        {
            { "Music", 1f },
            { "Default", 1f },
        };

        /// <param name="audioName">The content folder holding one sound file per cue.</param>
        public SoundManager(Game game, string audioName)
            : base(game)
        {
            this.audioName = audioName;
        }

        /// <summary>
        /// Starts a new instance of the cue at its category's volume.
        /// </summary>
        public void Play(string cue)
        {
            SoundEffect effect;
            if (!effects.TryGetValue(cue, out effect))
            {
                effect = Game.Content.Load<SoundEffect>(audioName + "/" + cue);
                effects[cue] = effect;
            }
            SoundEffectInstance instance = effect.CreateInstance();
            instance.Volume = volumes[Category(cue)];
            instance.Play();
            playing.Add(new KeyValuePair<string, SoundEffectInstance>(cue, instance));
        }

        /// <summary>
        /// True while an instance of the cue is playing.
        /// </summary>
        public bool IsPlaying(string cue)
        {
            foreach (KeyValuePair<string, SoundEffectInstance> sound in playing)
            {
                if (sound.Key == cue && sound.Value.State == SoundState.Playing)
                {
                    return true;
                }
            }
            return false;
        }

        public void StopAll()
        {
            foreach (KeyValuePair<string, SoundEffectInstance> sound in playing)
            {
                sound.Value.Stop();
                sound.Value.Dispose();
            }
            playing.Clear();
        }

        /// <summary>
        /// Sets the volume (0 to 1) of a category, "Music" or "Default", for the sounds playing and
        /// those played later.
        /// </summary>
        public void SetVolume(string category, float volume)
        {
            volumes[category] = volume;
            foreach (KeyValuePair<string, SoundEffectInstance> sound in playing)
            {
                if (Category(sound.Key) == category)
                {
                    sound.Value.Volume = volume;
                }
            }
        }

        /// <summary>
        /// Lets go of the instances that have finished.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            playing.RemoveAll(sound =>
            {
                if (sound.Value.State != SoundState.Stopped)
                {
                    return false;
                }
                sound.Value.Dispose();
                return true;
            });
            base.Update(gameTime);
        }

        private static string Category(string cue)
        {
            return cue.EndsWith("Music") ? "Music" : "Default";
        }
    }
}
