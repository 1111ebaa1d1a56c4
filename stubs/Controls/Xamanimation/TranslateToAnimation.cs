// Stand-in for Xamanimation's TranslateToAnimation: moves the target to its end translation at once.
using System.Threading.Tasks;

namespace Xamanimation
{
    public class TranslateToAnimation : AnimationBase
    {
        public double TranslateX { get; set; }

        protected override Task BeginAnimation()
        {
            Target.TranslationX = TranslateX;
            return Task.CompletedTask;
        }
    }
}
