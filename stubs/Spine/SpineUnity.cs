// Stand-in for spine-unity (Spine.Unity, its AttachmentTools module and Examples): components and assets over the plain Spine runtime stand-in, no skeleton art or meshes.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    public class AtlasAsset : ScriptableObject
    {
        public Material[] materials = new Material[0];
    }

    /// <summary>The exported skeleton as an asset; its data is kept in memory (there is no file to reload).</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        [NonSerialized] SkeletonData skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return skeletonData = skeletonData ?? new SkeletonData { Name = name };
        }

        public void Clear()
        {
            // Real assets drop the loaded data to read the file again; here the data is the asset.
        }

        internal static Skeleton NewSkeleton(SkeletonDataAsset asset)
        {
            return new Skeleton(asset != null ? asset.GetSkeletonData(false) : new SkeletonData());
        }
    }

    /// <summary>Names one animation of a skeleton (the asset's own name when animationName is empty).</summary>
    public class AnimationReferenceAsset : ScriptableObject
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string animationName;
        [NonSerialized] Spine.Animation animation;

        public Spine.Animation Animation
        {
            get
            {
                string n = string.IsNullOrEmpty(animationName) ? name : animationName;
                return animation = animation ?? (skeletonDataAsset != null
                    ? skeletonDataAsset.GetSkeletonData(true).GetOrAddAnimation(n)
                    : new Spine.Animation(n, SkeletonData.DefaultAnimationDuration));
            }
        }

        public static implicit operator Spine.Animation(AnimationReferenceAsset asset)
        {
            return asset.Animation;
        }
    }

    /// <summary>Holds the skeleton built from its data asset (an empty skeleton when none is set); it builds itself on first use.</summary>
    public class SkeletonRenderer : MonoBehaviour, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] public bool valid;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset);
            valid = true;
            OnInitialized();
        }

        internal virtual void OnInitialized()
        {
        }
    }

    /// <summary>A skeleton whose AnimationState advances each frame by Time.deltaTime times timeScale.</summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public float timeScale = 1f;
        [SerializeField] string _animationName;
        [NonSerialized] AnimationState state;

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        /// <summary>Setting a name plays it on track 0 with the loop flag, unless it is already playing so.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = valid ? state.GetCurrent(0) : null;
                return entry != null ? entry.Animation.name : _animationName;
            }
            set
            {
                Initialize(false);
                TrackEntry entry = state.GetCurrent(0);
                _animationName = value;
                if (!string.IsNullOrEmpty(value) && (entry == null || entry.Animation.name != value || entry.Loop != loop))
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        internal override void OnInitialized()
        {
            state = new AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        void Update()
        {
            if (valid)
            {
                state.Update(Time.deltaTime * timeScale);
                state.Apply(skeleton);
            }
        }
    }

    /// <summary>The UI version: a skeleton and AnimationState on a canvas object, advanced each frame.</summary>
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] AnimationState state;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } set { skeleton = value; } }
        public AnimationState AnimationState { get { Initialize(false); return state; } }

        public void Initialize(bool overwrite)
        {
            if (state == null || overwrite)
            {
                skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset);
                state = new AnimationState(skeleton.Data);
            }
        }

        void Update()
        {
            if (state != null)
            {
                state.Update(Time.deltaTime);
                state.Apply(skeleton);
            }
        }

        public virtual void LateUpdate()
        {
            // The mesh would be rebuilt here; nothing is drawn.
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }

        public static void SetColor(this Skeleton skeleton, Color32 color)
        {
            SetColor(skeleton, (Color)color);
        }
    }

    // Inspector pickers for skin, slot, attachment and event names: markers only here.
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSlot : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAttachment : Attribute
    {
        public SpineAttachment(string skinField = "") { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
        public SpineEvent(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentCloneExtensions
    {
        /// <summary>A copy of the attachment for the sprite (no regions or meshes to remap here).</summary>
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshes = false, bool cloneMeshUVs = false)
        {
            return new Attachment(o.Name);
        }
    }

    public static class SkinUtilities
    {
        /// <summary>Copies every attachment of source into destination, replacing same slot and name.</summary>
        public static void Append(this Skin destination, Skin source)
        {
            foreach (var pair in source.attachments)
            {
                destination.attachments[pair.Key] = pair.Value;
            }
        }
    }

    public static class AtlasUtilities
    {
        /// <summary>A new skin with the same attachments; the material is the source's, and there is no texture to pack.</summary>
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource,
            out Material outputMaterial, out Texture2D outputTexture)
        {
            Skin skin = new Skin(newName);
            skin.Append(o);
            outputMaterial = materialPropertySource;
            outputTexture = null;
            return skin;
        }
    }
}

namespace Spine.Unity.Examples
{
    /// <summary>src imports this namespace without using a type from it.</summary>
    public static class SpineExamples
    {
    }
}
