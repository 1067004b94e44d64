namespace ValroBex.AR.Platform
{
    public enum ARTrackingState
    {
        Unknown,
        NotInitialized,
        Limited,
        Normal,
        Error
    }
}
