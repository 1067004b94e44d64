using UnityEngine;

namespace ValroBex.Core.Models.Output
{
    /// <summary>
    /// What the assistant says at one step: its components are shown and played one after another.
    /// </summary>
    public class OutputData : Array<OutputDataComponent>
    {
        public bool ShouldPlayAudio { get; set; } = true;

        public string EmojiCode { get; set; }

        public Sprite EmojiSprite { get; set; }
    }
}
