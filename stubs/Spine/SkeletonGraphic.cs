// Stands in for spine-unity's SkeletonGraphic: a skeleton drawn as a UI graphic.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        // The starting animation (set in the scene), which Initialize plays on track 0.
        public string startingAnimation;
        public bool startingLoop;
        Skeleton skeleton;
        AnimationState state;

        public Skeleton Skeleton { get { return skeleton; } }
        public AnimationState AnimationState { get { return state; } }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            skeleton = new Skeleton(skeletonDataAsset ? skeletonDataAsset.name : null);
            state = new AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }

        protected virtual void Update()
        {
            if (state != null) state.Update(Time.deltaTime);
        }
    }
}
