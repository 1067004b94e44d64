using System;

namespace ValroBex.AR.Platform
{
    /// <summary>
    /// What a raycast from the screen into the AR world may hit.
    /// </summary>
    [Flags]
    public enum ARRaycastFilterType
    {
        FeaturePoint = 1,
        PlaneWithInfinity = 2,
        PlaneWithExtents = 4,
        VerticalPlane = 8
    }
}
