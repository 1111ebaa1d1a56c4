// Stand-in for Xamanimation's EasingType: the easing curve an animation names.
namespace Xamanimation
{
    public enum EasingType
    {
        CubicInOut
    }
}
