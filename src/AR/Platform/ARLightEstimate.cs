namespace ValroBex.AR.Platform
{
    /// <summary>
    /// The light of the real scene as the AR device estimates it.
    /// </summary>
    public struct ARLightEstimate
    {
        public float AmbientIntesity;

        public float AmbientColorTemperature;
    }
}
