// Stand-in for SkinnedModel's content reader for SkinningData (the SkinnedModel animation runtime
// cannot be had here). An .xnb names it "SkinnedModel.SkinningDataReader, SkinnedModel" (e.g. for a
// model's Tag); MonoGame finds it by that name and builds it with the public parameterless
// constructor. Payload, little-endian:
//   int32 clipCount; per clip: string name, int64 durationTicks, int32 keyframeCount,
//     per keyframe: int32 bone, int64 timeTicks, Matrix (16 floats M11..M44);
//   int32 boneCount; boneCount bind-pose matrices; boneCount inverse-bind-pose matrices;
//   boneCount int32 parent indices (-1 for the root).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            int clipCount = input.ReadInt32();
            var animationClips = new Dictionary<string, AnimationClip>(clipCount);
            for (int i = 0; i < clipCount; i++)
            {
                string name = input.ReadString();
                TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
                int keyframeCount = input.ReadInt32();
                var keyframes = new List<Keyframe>(keyframeCount);
                for (int k = 0; k < keyframeCount; k++)
                {
                    int bone = input.ReadInt32();
                    TimeSpan time = TimeSpan.FromTicks(input.ReadInt64());
                    keyframes.Add(new Keyframe(bone, time, input.ReadMatrix()));
                }
                animationClips.Add(name, new AnimationClip(duration, keyframes));
            }

            int boneCount = input.ReadInt32();
            List<Matrix> bindPose = ReadMatrices(input, boneCount);
            List<Matrix> inverseBindPose = ReadMatrices(input, boneCount);
            var skeletonHierarchy = new List<int>(boneCount);
            for (int i = 0; i < boneCount; i++)
                skeletonHierarchy.Add(input.ReadInt32());

            return new SkinningData(animationClips, bindPose, inverseBindPose, skeletonHierarchy);
        }

        private static List<Matrix> ReadMatrices(ContentReader input, int count)
        {
            var matrices = new List<Matrix>(count);
            for (int i = 0; i < count; i++)
                matrices.Add(input.ReadMatrix());
            return matrices;
        }
    }
}
