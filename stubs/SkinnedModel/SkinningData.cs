// Stand-in for SkinnedModel's SkinningData (the SkinnedModel animation runtime cannot be had
// here): what a skinned model's Tag carries - its clips by name and its skeleton.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        /// <summary>
        /// The model's animation clips by name (e.g. "Shamble", "Run1").
        /// </summary>
        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }

        /// <summary>
        /// Each bone's rest transform relative to its parent.
        /// </summary>
        public List<Matrix> BindPose { get; private set; }

        /// <summary>
        /// Inverse of each bone's rest transform in model space; takes a vertex into bone space.
        /// </summary>
        public List<Matrix> InverseBindPose { get; private set; }

        /// <summary>
        /// Each bone's parent index, -1 for the root. Parents come before their children.
        /// </summary>
        public List<int> SkeletonHierarchy { get; private set; }
    }
}
