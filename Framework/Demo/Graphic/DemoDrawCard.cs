namespace Demo.Graphic
{
    /// <summary>
    /// The game's post-processing card (bloom) that Main hands to GraphicsManager.DrawCard; the scene's
    /// DemoEnvironmentSetting sets its values.
    /// </summary>
    public class DemoDrawCard
    {
        public enum Resolution
        {
            Low = 0,
            High = 1
        }

        public bool UseBloom;
        public float threshhold = 0.2f;
        public float intensity = 0.75f;
        public float blurSize = 3f;
        public int blurIterations = 1;
        public Resolution resolution = Resolution.Low;
    }
}
