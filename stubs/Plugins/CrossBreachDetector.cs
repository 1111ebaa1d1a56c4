// Stand-in for Plugin.BreachDetector.CrossBreachDetector: this device is not rooted.
namespace Plugin.BreachDetector
{
    public static class CrossBreachDetector
    {
        public static BreachDetectorImplementation Current { get; } = new BreachDetectorImplementation();
    }

    public class BreachDetectorImplementation
    {
        public bool? IsRooted() => false;
    }
}
