/*
 * Contract for singletons that choose whether they persist across scene loads.
 */
namespace ValroBex.Foundation
{
    public interface ISingleton
    {
        bool IsPersistentThroughScenes { get; set; }
    }
}
