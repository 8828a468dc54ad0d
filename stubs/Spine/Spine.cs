// Stand-in for the Spine runtime: the empty types that src/Spine/SpineDefines.cs names.
namespace Spine
{
    public class Skin { }
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class BoundingBoxAttachment { }
    public class PathAttachment { }
    public class AtlasPage { }
    public class Skeleton { }
    public class ExposedList<T> { }
    public class Event { }
    public class AnimationState { }
}
