/// <summary>
/// Interface for the singletons, <see cref="AutoMonoSingleton{T}"/> and <see cref="ValroBex.Core.MonoSingleton{T}"/>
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
