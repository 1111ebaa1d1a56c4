namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Screen brightness from 0 to 1.
    /// </summary>
    public interface IBrightnessService
    {
        float GetBrightness();
        void SetBrightness(float value);
    }
}
