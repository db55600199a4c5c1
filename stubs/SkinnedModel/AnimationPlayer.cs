// Stand-in for SkinnedModel's AnimationPlayer (the SkinnedModel animation runtime cannot be had
// here): plays one clip of a SkinningData and computes the bone, world and skin transforms.
using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class AnimationPlayer
    {
        private readonly SkinningData skinningData;
        private readonly Matrix[] boneTransforms;
        private readonly Matrix[] worldTransforms;
        private readonly Matrix[] skinTransforms;

        private int currentKeyframe;
        private Matrix lastRootTransform = Matrix.Identity;

        /// <summary>
        /// Starts in the bind pose, so the world transforms are valid before the first Update.
        /// </summary>
        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;

            int boneCount = skinningData.BindPose.Count;
            boneTransforms = new Matrix[boneCount];
            worldTransforms = new Matrix[boneCount];
            skinTransforms = new Matrix[boneCount];

            ResetToBindPose();
        }

        /// <summary>
        /// The clip being played, null until StartClip.
        /// </summary>
        public AnimationClip CurrentClip { get; private set; }

        /// <summary>
        /// Position within the current clip.
        /// </summary>
        public TimeSpan CurrentTime { get; private set; }

        /// <summary>
        /// Plays the clip from its start. The bones go back to the bind pose; the world transforms
        /// keep the root transform of the last Update.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            CurrentClip = clip;
            CurrentTime = TimeSpan.Zero;
            ResetToBindPose();
        }

        /// <summary>
        /// Advances the clip (looping past its Duration) to the given time, or by it when
        /// relativeToCurrentTime, then recomputes every transform with the model's world matrix.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            UpdateBoneTransforms(time, relativeToCurrentTime);
            lastRootTransform = rootTransform;
            UpdateWorldTransforms();
            UpdateSkinTransforms();
        }

        /// <summary>
        /// Each bone's transform relative to its parent.
        /// </summary>
        public Matrix[] GetBoneTransforms()
        {
            return boneTransforms;
        }

        /// <summary>
        /// Each bone's transform in world space (the root transform applied).
        /// </summary>
        public Matrix[] GetWorldTransforms()
        {
            return worldTransforms;
        }

        /// <summary>
        /// The matrices a skinned effect takes: inverse bind pose times world transform.
        /// </summary>
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        private void ResetToBindPose()
        {
            currentKeyframe = 0;
            skinningData.BindPose.CopyTo(boneTransforms);
            UpdateWorldTransforms();
            UpdateSkinTransforms();
        }

        private void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            // Without a clip the bones stay where they are.
            if (CurrentClip == null)
                return;

            if (relativeToCurrentTime)
                time += CurrentTime;

            long duration = CurrentClip.Duration.Ticks;
            time = duration > 0 ? TimeSpan.FromTicks(((time.Ticks % duration) + duration) % duration) : TimeSpan.Zero;

            // Looped (or moved back): replay the keyframes from the start.
            if (time < CurrentTime)
            {
                currentKeyframe = 0;
                skinningData.BindPose.CopyTo(boneTransforms);
            }

            CurrentTime = time;

            var keyframes = CurrentClip.Keyframes;
            while (currentKeyframe < keyframes.Count && keyframes[currentKeyframe].Time <= CurrentTime)
            {
                Keyframe keyframe = keyframes[currentKeyframe];
                boneTransforms[keyframe.Bone] = keyframe.Transform;
                currentKeyframe++;
            }
        }

        private void UpdateWorldTransforms()
        {
            worldTransforms[0] = boneTransforms[0] * lastRootTransform;

            for (int bone = 1; bone < worldTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * worldTransforms[parent];
            }
        }

        private void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < skinTransforms.Length; bone++)
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
        }
    }
}
