// Stand-in for Xamanimation's AnimationBase: an animation of a target element; Begin runs it, and an animation here just sets its end value.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public abstract class AnimationBase : BindableObject
    {
        public VisualElement Target { get; set; }

        // Milliseconds, as text.
        public string Duration { get; set; }

        public EasingType Easing { get; set; }

        public Task Begin()
        {
            return BeginAnimation();
        }

        protected abstract Task BeginAnimation();
    }
}
