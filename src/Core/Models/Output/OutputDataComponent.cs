namespace ValroBex.Core.Models.Output
{
    /// <summary>
    /// One sentence of an <see cref="OutputData"/>: its texts, audio and the animation and emotion played with it.
    /// </summary>
    public class OutputDataComponent
    {
        #region Fields

        public string OutputTextMother { get; set; }
        public string OutputTextTarget { get; set; }
        public string OutputPhoneticTextTarget { get; set; }
        public string OutputAudioURL { get; set; }
        public string OutputAudioPath { get; set; }
        public string AnimationName { get; set; }
        public string EmotionName { get; set; }

        #endregion
    }
}
