/*
 * Builds one chatbot reply from a JSON token. A fallback reply reads only its outputs; a success
 * reply also reads the audio base URL, item index, an optional default fallback, the list of
 * suggestions, the matched text, a normalized emoji code and the end flag. The debug text nests
 * the output and suggestions at deeper indentation levels.
 */
using ValroBex.Foundation.Extensions;
using Newtonsoft.Json.Linq;

namespace ValroBex.Core.ChatBot
{
    public class ChatBotResponse : IDebuggable
    {
        #region Properties
        public bool IsFallback { get; }
        public int ItemIndex { get; }
        public ChatBotOutput ChatBotOutput { get; }
        public string BaseAudioURL { get; private set; }
        public Array<ChatBotOutput> Suggestions { get; }
        public ChatBotOutput DefaultFallback { get; }
        public string MatchedText { get; }
        public string EmojiCode { get; }
        public bool IsEnd { get; }
        #endregion

        public ChatBotResponse(JToken json, bool isFallback)
        {
            this.IsFallback = isFallback;
            // A missing "outputs" key gives an empty output rather than a null one.
            this.ChatBotOutput = new ChatBotOutput(json.Value<JArray>("outputs"));

            // A fallback keeps every later property at its default: Suggestions and
            // DefaultFallback stay null, ItemIndex 0 and IsEnd false.
            if (this.IsFallback)
            {
                return;
            }

            this.BaseAudioURL = json.Value<string>("audio_base_url");
            ItemIndex = json.Value<int>("item_index");

            if (json["default_fallback"] != null)
            {
                // The token is wrapped in a new array so the output constructor that takes an
                // array can read it.
                DefaultFallback = new ChatBotOutput(new JArray(json["default_fallback"]));
            }

            Suggestions = new Array<ChatBotOutput>();

            // Each entry is read as its own array of outputs and becomes one ChatBotOutput in
            // Suggestions.
            foreach (var suggestion in json["suggestions"])
            {
                Suggestions.Add(new ChatBotOutput(suggestion.Value<JArray>()));
            }

            MatchedText = json.Value<string>("match");
            EmojiCode = json.Value<string>("emoji");
            // Lowercased so the check below also catches "NULL", which is turned into an actual
            // null.
            if (!this.EmojiCode.IsEmpty())
                this.EmojiCode = this.EmojiCode.ToLower();
            if (this.EmojiCode == "null")
                this.EmojiCode = null;
            IsEnd = json.Value<bool>("end");
        }

        public override string ToString()
        {
            return this.ToString(0, true);
        }

        public string ToString(int identetionLevel, bool newLineBetweenLines)
        {
            var identationText = "   ".Multiply(identetionLevel);
            var innerIdentationText  = identationText + " ".Multiply(3);
            var debugMessage = $"{identationText}{this.GetType().Name}\n" +
                               $"{innerIdentationText}* Item index: {ItemIndex}\n" +
                               $"{innerIdentationText}* Matched text: {MatchedText}\n" +
                               $"{innerIdentationText}* Emoji code: {EmojiCode}\n" +
                               $"{innerIdentationText}* Is end: {IsEnd}\n" +
                               $"{innerIdentationText}* Output: {ChatBotOutput.ToString(2, true)}\n" +
                               $"{innerIdentationText}* Suggestions: {Suggestions?.ToString(3, true)}\n";

            return debugMessage;
        }
    }
}
