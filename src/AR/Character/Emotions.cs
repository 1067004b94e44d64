using System;
using System.Collections.Generic;

namespace ValroBex.AR.Character
{
    /// <summary>
    /// The facial expressions of a character: for each emotion name, the weight of each blend shape (by index).
    /// Blend shapes an emotion does not name go back to rest.
    /// </summary>
    [Serializable]
    public class Emotions
    {
        public Dictionary<string, Dictionary<int, float>> EmotionsDictionary = new Dictionary<string, Dictionary<int, float>>
        {
            { "Smile relaxed", new Dictionary<int, float>() }
        };
    }
}
