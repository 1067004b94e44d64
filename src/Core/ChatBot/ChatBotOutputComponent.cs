/*
 * Immutable value holding one chatbot output read from a JSON token: id, audio key, texts in the
 * mother and target languages, the text_en text, phonetic text and emoji. It also formats indented
 * debug text and gives value equality over all seven fields.
 */
using System;
using ValroBex.Foundation.Extensions;
using Newtonsoft.Json.Linq;

namespace ValroBex.Core.ChatBot
{
    public struct ChatBotOutputComponent : IDebuggable, IEquatable<ChatBotOutputComponent>
    {
        public ChatBotOutputComponent(JToken json)
        {
            // With Newtonsoft's Value, a missing key yields the default, so the id becomes 0 and
            // the strings become null.
            ID = json.Value<int>("output_id");
            AudioKey = json.Value<string>("audio");
            MotherText = json.Value<string>("text_m");
            TargetText = json.Value<string>("text_t");
            // Part of equality and hashing, but left out of the debug text below.
            Text = json.Value<string>("text_en");
            Phonetic = json.Value<string>("phonetic");
            Emoji = json.Value<string>("emoji");
        }

        #region Fields

        public int ID { get; }
        public string AudioKey { get; }
        public string TargetText { get; }
        public string MotherText { get; }
        public string Text { get; }
        public string Phonetic { get; }
        public string Emoji { get; }

        #endregion

        public override string ToString()
        {
            return ToString(0, false);
        }

        /// <summary>
        /// Each indentation level is a three-space unit, and field lines add one more unit below
        /// the type-name header line.
        /// </summary>
        public string ToString(int identationLevel, bool newLineBetween)
        {
            var identationText = "   ".Multiply(identationLevel);
            var innerIdentationText = identationText + " ".Multiply(3);

            return $"{identationText}{this.GetType().Name}\n" +
                   $"{innerIdentationText}* ID: {ID}\n" +
                   $"{innerIdentationText}* Audio key: {AudioKey}\n" +
                   $"{innerIdentationText}* Mother text: {MotherText}\n" +
                   $"{innerIdentationText}* Target text: {TargetText}\n" +
                   $"{innerIdentationText}* Phonetic text: {Phonetic}\n" +
                   $"{innerIdentationText}* Emoji code: {Emoji}";
        }

        #region Equality members

        /// <summary>
        /// Ordinal string comparisons in which two nulls count as equal, so components parsed from
        /// identical JSON compare equal.
        /// </summary>
        public bool Equals(ChatBotOutputComponent other)
        {
            return ID == other.ID && string.Equals(AudioKey, other.AudioKey) &&
                   string.Equals(TargetText, other.TargetText) && string.Equals(MotherText, other.MotherText) &&
                   string.Equals(Text, other.Text) && string.Equals(Phonetic, other.Phonetic) &&
                   string.Equals(Emoji, other.Emoji);
        }

        public override bool Equals(object obj)
        {
            return !ReferenceEquals(null, obj) && obj is ChatBotOutputComponent && Equals((ChatBotOutputComponent) obj);
        }

        /// <summary>
        /// Multiply-and-xor over the same fields Equals uses, so equal values always hash the same;
        /// unchecked lets the products wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // With ID 1 and a null audio key, the next step gives 1 * 397 ^ 0 = 397.
                var hashCode = ID;
                hashCode = (hashCode * 397) ^ (AudioKey != null ? AudioKey.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TargetText != null ? TargetText.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (MotherText != null ? MotherText.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Text != null ? Text.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Phonetic != null ? Phonetic.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Emoji != null ? Emoji.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
    }
}
