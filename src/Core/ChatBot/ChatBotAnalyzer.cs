/*
 * Wraps two chatbot service calls, start and analyze, behind async methods. Each builds a header
 * collection from BotID and the two languages (analyze also adds the item index and the user's
 * text) and passes it to MakeRequestAsync. That method checks the languages, awaits a connection
 * check, applies the current timeout, posts, and parses the JSON reply on a worker thread into a
 * ChatBotResponse. A failure in the check, the post or the parse becomes a fallback response
 * instead of an exception.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using ValroBex.Core.MutiLanguage;
using ValroBex.Core.Networking;
using Newtonsoft.Json.Linq;

namespace ValroBex.Core.ChatBot
{
    /// <summary>
    /// Encapsulates an API reference by providing all the server endpoints with a simple interface.
    /// </summary>
    public class ChatBotAnalyzer
    {
        /// <summary>
        /// Read once when the type is first used; the endpoint names are appended by plain
        /// concatenation, so the base must end with a slash.
        /// </summary>
        private static readonly string BASE_URL = System.Environment.GetEnvironmentVariable("CHATBOT_API_URL") ?? "https://api.chatbot-service.example/v1/vr/chatbot/";
        private const string END_POINT_START = "start";
        private const string END_POINT_ANALYZE = "analyze";

        /// <summary>
        /// Sent as given in the bot_id header, including the -1 default.
        /// </summary>
        public int BotID = -1;
        public Language MotherLanguage  = Language.BritishEnglish;
        public Language TargetLanguage = Language.BritishEnglish;
        /// <summary>
        /// Converted to milliseconds, so 7 gives 7000; it is copied into the client again on every
        /// request, so changing it later still takes effect.
        /// </summary>
        public float TimeoutSeconds = 7;

        private HttpWebClient _httpWebClient;

        public ChatBotAnalyzer()
        {
            _httpWebClient = new HttpWebClient(){Timeout = (int) (TimeoutSeconds * 1000)};
        }

        private string _requestURLStart => BASE_URL + END_POINT_START;
        private string _requestURLAnalyze => BASE_URL + END_POINT_ANALYZE;

        /// <summary>
        /// Posts an async HTTP Request to the specific URL and returns it for processing.
        /// </summary>
        public async Task<ChatBotResponse> StartChatBotAsyncTask()
        {
            // Languages go out as the enum's integer values, not its names.
            var headers = new NameValueCollection
            {
                {"bot_id", $"{this.BotID}"},
                {"mother_lang", $"{(int) this.MotherLanguage}"},
                {"target_lang", $"{(int) this.TargetLanguage}"}
            };

            return await MakeRequestAsync(_requestURLStart, headers);
        }

        public async Task<ChatBotResponse> AnalyzeInputAsyncTask(string input, int itemIndex)
        {
            var headers = new NameValueCollection
            {
                {"bot_id", $"{this.BotID}"},
                {"item_index", $"{itemIndex}"},
                {"mother_lang", $"{(int) this.MotherLanguage}"},
                {"target_lang", $"{(int) this.TargetLanguage}"},
                {"user_input", input}
            };

            return await MakeRequestAsync(_requestURLAnalyze, headers);
        }

        /// <summary>
        /// Posts an async HTTP Request to the specific URL and returns it for processing.
        /// </summary>
        private async Task<ChatBotResponse> MakeRequestAsync(string url, NameValueCollection headers)
        {
            // Outside the try, so a None language is not turned into a fallback: it faults the
            // returned task and is thrown where the caller awaits it.
            CheckRequestHeaders();

            ChatBotResponse response;

            try
            {
                await ConnectionChecker.CheckConnectionTask();
                _httpWebClient.Timeout = (int) (TimeoutSeconds * 1000);

                var responseText = await _httpWebClient.PostAsyncTask(url, headers);
                response = await DeserializeResponse(responseText);
            }
            catch (TaskCanceledException)
            {
                // An empty object with the fallback flag gives a response whose output has no
                // components.
                response = new ChatBotResponse(new JObject(), true);
            }
            catch (Exception)
            {
                response = new ChatBotResponse(new JObject(), true);
            }

            return response;
        }

        private void CheckRequestHeaders()
        {
            if (MotherLanguage == Language.None)
                throw new ArgumentException("Mother language is NONE");

            if (TargetLanguage == Language.None)
                throw new ArgumentException("Target language is NONE");
        }

        private Task<ChatBotResponse> DeserializeResponse(string responseText)
        {
            return Task.Run(() =>
            {
                var jsonObject = JObject.Parse(responseText);
                ChatBotResponse responseObject = null;

                // A reply with a "success" key becomes a normal response; otherwise the "fallback"
                // token is used and the response is flagged as a fallback.
                if (jsonObject["success"] != null)
                {
                    responseObject = new ChatBotResponse(jsonObject["success"], false);
                }
                else
                {
                    responseObject = new ChatBotResponse(jsonObject["fallback"], true);
                }

                return responseObject;
            });
        }
    }
}
