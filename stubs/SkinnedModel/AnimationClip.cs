// Stand-in for SkinnedModel's AnimationClip (the SkinnedModel animation runtime cannot be had
// here): one named animation of a skinned model, a duration and its keyframes.
using System;
using System.Collections.Generic;

namespace SkinnedModel
{
    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        /// <summary>
        /// Length of the clip; the AnimationPlayer loops back to the start past it.
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Keyframes of every bone, sorted by time (the player applies them in list order).
        /// </summary>
        public List<Keyframe> Keyframes { get; private set; }
    }
}
