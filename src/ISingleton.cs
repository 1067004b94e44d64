/// <summary>
/// Interface for a general <see cref="Singleton{T}"/>
/// </summary>
public interface ISingleton
{
    #region PROPERTIES
    /// <summary>
    /// Defines whether this instance should be disposed after unloading this scene
    /// </summary>
    bool IsPersistantThroughScenes { get; set; }

    #endregion
}
