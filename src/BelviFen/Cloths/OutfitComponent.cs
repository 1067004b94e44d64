/*
 * Marks a game object as a part that an outfit toggles.
 */
using ValroBex.Core;

namespace ValroBex.BelviFen.Cloths
{
    public class OutfitComponent : BaseMonoBehaviour
    {
        
    }
}
