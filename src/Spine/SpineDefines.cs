/*
 * Declares contracts and enums of the Spine runtime: attachment and texture loaders, per-frame
 * updates, animation timelines, and option enums for attachments, blending, texture formats,
 * filtering, wrapping and path positioning.
 */
namespace Spine
{
    public interface AttachmentLoader
    {
        /// <summary>
        /// Each method creates one attachment kind for a skin; region and mesh attachments also
        /// receive an image path, while bounding boxes and paths do not.
        /// </summary>
        RegionAttachment NewRegionAttachment(Skin skin, string name, string path);
        MeshAttachment NewMeshAttachment(Skin skin, string name, string path);
        BoundingBoxAttachment NewBoundingBoxAttachment(Skin skin, string name);
        PathAttachment NewPathAttachment(Skin skin, string name);
    }

    public enum AttachmentType
    {
        Region = 0,
        Boundingbox = 1,
        Mesh = 2,
        Linkedmesh = 3,
        Path = 4,
    }

    public enum BlendMode
    {
        normal = 0,
        additive = 1,
        multiply = 2,
        screen = 3,
    }

    public enum Format
    {
        Alpha = 0,
        Intensity = 1,
        LuminanceAlpha = 2,
        RGB565 = 3,
        RGBA4444 = 4,
        RGB888 = 5,
        RGBA8888 = 6,
    }

    public interface IUpdatable
    {
        void Update();
    }

    public enum PositionMode
    {
        Fixed = 0,
        Percent = 1,
    }

    public enum RotateMode
    {
        Tangent = 0,
        Chain = 1,
        ChainScale = 2,
    }

    public enum SpacingMode
    {
        Length = 0,
        Fixed = 1,
        Percent = 2,
    }

    public enum TextureFilter
    {
        Nearest = 0,
        Linear = 1,
        MipMap = 2,
        MipMapNearestNearest = 3,
        MipMapLinearNearest = 4,
        MipMapNearestLinear = 5,
        MipMapLinearLinear = 6,
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    public enum TextureWrap
    {
        MirroredRepeat = 0,
        ClampToEdge = 1,
        Repeat = 2,
    }

    public interface Timeline
    {
        /// <summary>
        /// Receives both the previous and current time, so a timeline can apply keys crossed in
        /// between, add fired events to events and mix by alpha.
        /// </summary>
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
    }
}

namespace Spine.Unity
{
    /// <summary>
    /// Lets callers reach an AnimationState through any component exposing one.
    /// </summary>
    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }
}
