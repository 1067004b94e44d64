/*
 * Builds lesson and chat-bot objects by fetching them from a lessons web API in two steps: an
 * authenticated request returns a JSON descriptor, and its "resource"/"url" field is then
 * downloaded to get the lesson body. GetLesson turns that body into a LearningLesson and can add
 * its audio and object bundles to a caller-supplied download list. GetChatBot builds a
 * ChatBotLesson from the descriptor's botID and, when a resource URL is present, fills its intro,
 * outro and feedback data from the body. A WebException in either method is rethrown as
 * LessonNotAvailable or LessonNotFound, each carrying the requested id and lesson type.
 */
using System;
using ValroBex.Core;
using ValroBex.Core.Lesson;
using ValroBex.Core.MutiLanguage;
using ValroBex.Core.Networking;
using ValroBex.Foundation;
using com.ootii.Utilities;
using Language = ValroBex.Core.MutiLanguage.Language;

namespace ValroBex.BelviFen.Lesson
{
    public static class LessonFactory
    {
        /// <summary>
        /// Base for both lesson errors; it sets no message, so handlers should read LessonId and
        /// LessonType to tell which lesson failed.
        /// </summary>
        public class LessonException : Exception
        {
            public LessonType LessonType { get; }
            public int LessonId { get; }

            public LessonException(int lessonId, LessonType lessonType)
            {
                LessonId = lessonId;
                LessonType = lessonType;
            }
        }

        public class LessonNotAvailable : LessonException
        {
            public LessonNotAvailable(int lessonId, LessonType lessonType) : base(lessonId, lessonType) { }
        }

        public class LessonNotFound : LessonException
        {
            public LessonNotFound(int lessonId, LessonType lessonType) : base(lessonId, lessonType) { }
        }

        /// <summary>
        /// Both base URLs are built from the LESSONS_API_URL environment variable, with a built-in
        /// fallback, when the type is first initialized, so changing the variable later has no
        /// effect.
        /// </summary>
        private static readonly string LESSON_REQUEST_BASE_URL = (System.Environment.GetEnvironmentVariable("LESSONS_API_URL") ?? "https://api.lessons.example/v1/ar/resources") + "/lessons";
        private static readonly string BOT_REQUEST_BASE_URL = (System.Environment.GetEnvironmentVariable("LESSONS_API_URL") ?? "https://api.lessons.example/v1/ar/resources") + "/bots";

        /// <summary>
        /// Wraps the node's serialized JSON text in a LearningLesson; the two language arguments
        /// are not used in this body.
        /// </summary>
        public static AbstractLesson CreateLesson(JSONNode lessonJSON, Language motherLanguage, Language targetLanguage)
        {
            return new LearningLesson(lessonJSON.ToString());
        }

        /// <summary>
        /// Runs two downloads in sequence: the descriptor request with auth cookie and user agent,
        /// then the resource URL it names. The lesson body is parsed once by the LearningLesson
        /// constructor and once here for the asset helpers.
        /// </summary>
        public static async System.Threading.Tasks.Task<LearningLesson> GetLesson(int lessonID, Language motherLanguage, Language targetLanguage, string authKey, System.Collections.Generic.List<AssetBundleHelper.DownloadBundle> assetsToDownload, bool isStartedFromCategory = false, string userAgent = "")
        {
            try
            {
                using var webClient = new HttpWebClient();
                webClient.Headers.Add(System.Net.HttpRequestHeader.Cookie, $"auth_key={authKey}");
                webClient.Headers.Add(System.Net.HttpRequestHeader.UserAgent, userAgent);

                // The query carries both language tags, the resources version held by the
                // LessonSettingsManager singleton, and the platform name in lower case.
                var requestUrl =
                    $"{LESSON_REQUEST_BASE_URL}/{lessonID}?mother={motherLanguage.GetTagName()}&target={targetLanguage.GetTagName()}&version={AutoMonoSingleton<LessonSettingsManager>.Instance.ResourcesVersion}&platform={App.Platform.ToString().ToLower()}";
                DebugHelper.Log(requestUrl, string.Empty);
                var lessonRequest = await webClient.DownloadStringTaskAsync(requestUrl);
                DebugHelper.Log(lessonRequest, string.Empty);
                var lessonResponse = JSONNode.Parse(lessonRequest);
                var lessonUrl = (string)lessonResponse["resource"]["url"];
                // This second client gets no cookie or user-agent header; only the descriptor
                // request is authenticated.
                using var lessonWebClient = new HttpWebClient();
                var lessonData = await lessonWebClient.DownloadStringTaskAsync(lessonUrl);
                var lesson = new LearningLesson(lessonData);
                var lessonJSONNode = JSONNode.Parse(lessonData);

                // Assets are appended to the caller's list rather than returned, and nothing is
                // added when the lesson was started from a category.
                if (!isStartedFromCategory)
                {
                    assetsToDownload.AddRange(AssetBundleHelper.GetListOfAudiosFromLesson(lessonJSONNode));
                    assetsToDownload.AddRange(AssetBundleHelper.GetListOfObjectsFromLesson(lessonJSONNode));
                }

                lesson.LessonID = lessonID;
                return lesson;
            }
            catch (System.Net.WebException wex)
            {
                // Only WebException is remapped; parse errors and other exceptions propagate
                // unchanged. The decision rests on the message text, so a message containing "403"
                // yields LessonNotAvailable and any other web failure yields LessonNotFound.
                if (wex.Message.Contains("403"))
                {
                    throw new LessonNotAvailable(lessonID, LessonType.Learning);
                }
                else
                {
                    throw new LessonNotFound(lessonID, LessonType.Learning);
                }
            }
        }

        /// <summary>
        /// Same descriptor-then-resource pattern as GetLesson, except that the resource is
        /// optional: with no URL the bot is returned with only its id, languages and LessonID set.
        /// </summary>
        public static async System.Threading.Tasks.Task<ChatBotLesson> GetChatBot(int botID, Language motherLanguage, Language targetLanguage, string authKey, string userAgent = "")
        {
            try
            {
                string useBotID = botID.ToString();
                // Bot id 0 is requested under the path segment "intro" instead of "0".
                if (botID == 0) useBotID = "intro";

                using var webClient = new HttpWebClient();
                webClient.Headers.Add(System.Net.HttpRequestHeader.Cookie, $"auth_key={authKey}");
                webClient.Headers.Add(System.Net.HttpRequestHeader.UserAgent, userAgent);

                var requestUrl =
                    $"{BOT_REQUEST_BASE_URL}/{useBotID}?mother={motherLanguage.GetTagName()}&target={targetLanguage.GetTagName()}&version={AutoMonoSingleton<LessonSettingsManager>.Instance.ResourcesVersion}&platform={App.Platform.ToString().ToLower()}";
                DebugHelper.Log($"Sending bot request to: {requestUrl}", string.Empty);
                var lessonRequest = await webClient.DownloadStringTaskAsync(requestUrl);

                var lessonResponse = JSONNode.Parse(lessonRequest);
                var botIDValue = lessonResponse["botID"].AsInt;
                DebugHelper.Log($"Bot ID: {botIDValue}", string.Empty);
                var chatBotLesson = new ChatBotLesson(botIDValue, motherLanguage, targetLanguage);
                // LessonID keeps the id the caller asked for, which can differ from the botID read
                // from the response; for example, a request for 0 keeps LessonID 0 whatever id the
                // server returns.
                chatBotLesson.LessonID = botID;
                
                var resourceUrl = (string)lessonResponse?["resource"]?["url"];
                if (!string.IsNullOrEmpty(resourceUrl))
                {
                    using var lessonWebClient = new HttpWebClient();
                    var lessonData = await lessonWebClient.DownloadStringTaskAsync(resourceUrl);
                    var lessonJSONNode = JSONNode.Parse(lessonData);

                    var lesson = lessonJSONNode["intro"];
                    // Each of the intro, intro2 and outro sections becomes a LearningLesson only
                    // when its node has children, so absent sections leave the matching property
                    // unset.
                    if(lesson.Count > 0) chatBotLesson.IntroNoCardsComment = new LearningLesson(lesson.ToString());
                    
                    lesson = lessonJSONNode["intro2"];
                    if(lesson.Count > 0) chatBotLesson.IntroCardsComment = new LearningLesson(lesson.ToString());
                    
                    lesson = lessonJSONNode["outro"];
                    if(lesson.Count > 0) chatBotLesson.OutroComment = new LearningLesson(lesson.ToString());

                    // A missing, zero or negative version becomes 1; for example, a body without
                    // "version" gives Version 1.
                    chatBotLesson.Version = lessonJSONNode["version"].AsInt <= 0 ? 1 : lessonJSONNode["version"].AsInt;
                    chatBotLesson.OutfitName = (string)lessonJSONNode["outfit"];

                    // The audio base URL comes from the first of intro, intro2 and outro that has
                    // a non-empty baseURL.
                    var baseURL = (string)lessonJSONNode["intro"]["baseURL"];

                    if (string.IsNullOrEmpty(baseURL)) baseURL = (string)lessonJSONNode["intro2"]["baseURL"];

                    if (string.IsNullOrEmpty(baseURL)) baseURL = (string)lessonJSONNode["outro"]["baseURL"];
                    
                    DebugHelper.Log($"PRIRETIA: Base URL: {baseURL}", string.Empty);

                    string UrlToSend;
                    foreach (JSONNode item in lessonJSONNode["inputFeedback"].AsArray)
                    {
                        string trimedUrl = (string)item["url"];
                        // With no base URL the item's url is used as is; otherwise it is appended
                        // to the base, so base "audio/" and url "hi.mp3" give "audio/hi.mp3".
                        if (string.IsNullOrEmpty(baseURL))
                        {
                            UrlToSend = trimedUrl;
                        }
                        else
                        {
                            UrlToSend = baseURL + trimedUrl;
                        }
                        DebugHelper.Log($"PRIRETIA: Full URL: {baseURL}{trimedUrl}", string.Empty);
                        chatBotLesson._noMicrophoneAudioFeedbacks.Add(new Feedback()
                        {
                            Text = (string)item["text"],
                            url = UrlToSend
                        });
                    }
                }

                return chatBotLesson;
            }
            catch (System.Net.WebException wex)
            {
                if (wex.Message.Contains("403"))
                {
                    throw new LessonNotAvailable(botID, LessonType.ChatBot);
                }
                else
                {
                    throw new LessonNotFound(botID, LessonType.ChatBot);
                }
            }
        }
    }
}
