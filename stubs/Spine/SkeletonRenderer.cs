// Stands in for spine-unity's SkeletonRenderer, SkeletonAnimation, SkeletonDataAsset and SkeletonExtensions.
using UnityEngine;

namespace Spine.Unity
{
    // A placeholder asset: Resources.Load<SkeletonDataAsset> creates one named after its path.
    public class SkeletonDataAsset : Object
    {
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton;

        // Drawn by a mesh renderer, which the object gets if it has no renderer yet.
        protected virtual void Awake()
        {
            if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
            Initialize(false);
        }

        // Builds the skeleton from the data asset (also when there is none); an existing one is kept unless overwrite.
        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton(skeletonDataAsset ? skeletonDataAsset.name : null);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state;

        // The starting animation (set in the scene), which Initialize plays on track 0.
        [SerializeField] string _animationName;
        public bool loop;

        // The animation playing on track 0, or null; setting it names the starting animation and plays it.
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state == null ? null : state.GetCurrent(0);
                return entry == null ? null : entry.animation.name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (state != null && !string.IsNullOrEmpty(value)) state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            base.Initialize(true);
            state = new AnimationState();
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        protected virtual void Update()
        {
            if (state != null) state.Update(Time.deltaTime);
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.r = color.r;
            skeleton.g = color.g;
            skeleton.b = color.b;
            skeleton.a = color.a;
        }
    }
}
