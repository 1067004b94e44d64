/*
 * Holds the output components of one chatbot reply, parsed either from a JSON array or from a
 * single object. It also keeps one Emoji value, taken from the components. Two outputs are equal
 * when their emoji and their component sequences match.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ValroBex.Core.ChatBot
{
    public class ChatBotOutput : Array<ChatBotOutputComponent>, IEquatable<ChatBotOutput>
    {
        public ChatBotOutput(JArray json)
        {
            // A null array leaves the output empty with an empty Emoji; fallback responses built
            // on an empty object end up here.
            if (json == null)
                return;

            foreach (var output in json)
            {
                var outputObject = new ChatBotOutputComponent(output);

                // Later components overwrite earlier ones, so emojis "a", "" and "b" leave Emoji
                // as "b".
                if (!string.IsNullOrEmpty(outputObject.Emoji))
                {
                    this.Emoji = outputObject.Emoji;
                }

                Add(outputObject);
            }
        }

        public ChatBotOutput(JObject json)
        {
            var outputObject = new ChatBotOutputComponent(json);

            if (!string.IsNullOrEmpty(outputObject.Emoji))
            {
                this.Emoji = outputObject.Emoji;
            }

            Add(outputObject);
        }

        public string Emoji { get; } = string.Empty;

        public override string ToString()
        {
            var components = base.ToString(0, true);

            return $"{this.GetType().Name}\n" +
                   $"* Emoji code: {Emoji}\n" +
                   $"* Components: \n{components}";
        }

        #region Equality members

        public bool Equals(ChatBotOutput other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Emoji, other.Emoji) && this.SequenceEqual(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ChatBotOutput) obj);
        }

        /// <summary>
        /// Hashes only Emoji; this stays consistent with Equals because equal outputs always share
        /// the same emoji.
        /// </summary>
        public override int GetHashCode()
        {
            return Emoji != null ? Emoji.GetHashCode() : 0;
        }

        #endregion
    }
}
