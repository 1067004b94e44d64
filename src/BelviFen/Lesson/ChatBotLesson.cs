/*
 * Runs a chat-bot lesson in three phases: an optional intro sub-lesson, rounds in which user text
 * goes to a ChatBotAnalyzer and its replies become OutputData for delegateImplementation, then an
 * optional outro sub-lesson. Continue routes each input by phase: to the intro until it finishes,
 * to the analyzer while the bot has not ended, and to the outro once _isEnd is set. Replies go
 * through the success handler or the fallback handler, depending on IsFallback. The success
 * handler moves the step fields forward, and the next step report reads them. StartLesson picks
 * the intro, and StartChatBot stores the audio base that every later audio URL is built on.
 */
using ValroBex.Core.ChatBot;
using ValroBex.Foundation.Extensions;
using ValroBex.Core.Lesson;
using ValroBex.Core.Models.Output;
using ValroBex.Core.MutiLanguage;
using ValroBex.BelviFen.Lesson.Quiz;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.BelviFen.Lesson
{
    public sealed class ChatBotLesson : AbstractLesson
    {
        /// <summary>
        /// Set only by StartChatBot. Every audio URL is this base, a slash, then an item's audio
        /// key, so base "b" and key "k" give "b/k".
        /// </summary>
        private string _baseAudioURL;
        /// <summary>
        /// StartLesson chooses which of these two becomes _introComment: IntroNoCardsComment when
        /// skipFirstQuiz is true, otherwise IntroCardsComment.
        /// </summary>
        public LearningLesson IntroCardsComment;
        public LearningLesson IntroNoCardsComment;

        public LearningLesson OutroComment;

        public string OutfitName;
        private LearningLesson _introComment;


        private ChatBotAnalyzer _chatBotAnalyzer;

        private int _itemIndex;
        /// <summary>
        /// _previousItemIndex and _previousItemType describe the step just left. They are passed to
        /// lessonReachedNextStep before the new response overwrites them.
        /// </summary>
        private int _previousItemIndex;
        private QuizType _previousItemType;
        /// <summary>
        /// Set by the first successful analyzer response. It separates the start, which raises
        /// OnChatBotStarted, from later steps, which report lessonReachedNextStep.
        /// </summary>
        private bool _isLessonStarted;

        /// <summary>
        /// Copied from each successful response. Once true, Continue sends input toward the outro
        /// instead of the analyzer.
        /// </summary>
        private bool _isEnd;
        /// <summary>
        /// Stays true until the first successful response is handled. Meanwhile
        /// lessonReachedSuccess is skipped, so the bot's opening message is not treated as the
        /// answer to a user input.
        /// </summary>
        private bool _isStart = true;

        public event Action<ChatBotLesson> OnChatbotLessonDidFinishIntro;
        public event Action<ChatBotLesson> OnChatbotLessonWillStartOutro;
        public event Action<ChatBotLesson> OnChatBotStarted;
        public event Action<ChatBotLesson> OnChatBotEnded;

        public Language MotherLanguage
        {
            get
            {
                return this._chatBotAnalyzer.MotherLanguage;
            }
        }

        public Language TargetLanguage
        {
            get
            {
                return this._chatBotAnalyzer.TargetLanguage;
            }
        }

        public override LessonType LessonType
        {
            get
            {
                return LessonType.ChatBot;
            }
        }

        /// <summary>
        /// Returns 0 while the intro runs or once the outro has started, and the bot's current item
        /// index otherwise. The intro test comes first.
        /// </summary>
        public override int CurrentQuizIndex
        {
            get
            {
                if (this._introComment != null && this._introComment.IsStarted && !this._introComment.IsFinished)
                {
                    return 0;
                }
                else if (this.OutroComment != null && this.OutroComment.IsStarted)
                {
                    return 0;
                }

                return this._itemIndex;
            }
        }

        /// <summary>
        /// Uses the same phase test as CurrentQuizIndex, so the reported type and index always
        /// describe the same phase.
        /// </summary>
        public override QuizType CurrentQuizType
        {
            get
            {
                if (this._introComment != null && this._introComment.IsStarted && !this._introComment.IsFinished)
                {
                    return QuizType.Intro;
                }
                else if (this.OutroComment != null && this.OutroComment.IsStarted)
                {
                    return QuizType.Outro;
                }
                return QuizType.Output;
            }
        }

        public bool HasIntro
        {
            get
            {
                return this.IntroCardsComment != null || this.IntroNoCardsComment != null;
            }
        }

        public bool IsEnd
        {
            get
            {
                return this._isEnd;
            }
        }

        public ChatBotLesson(int botID, Language motherLanguage, Language targetLanguage)
        {
            this._chatBotAnalyzer = new ChatBotAnalyzer()
            {
                MotherLanguage = motherLanguage,
                TargetLanguage = targetLanguage,
                BotID = botID
            };
        }

        /// <summary>
        /// If there is no intro, OnChatbotLessonDidFinishIntro fires at once and
        /// ExecuteLessonStarted waits for the first analyzer response. If there is an intro, it is
        /// started here, and that response does not call ExecuteLessonStarted again.
        /// </summary>
        public override void StartLesson(bool skipFirstQuiz = false)
        {
            base.StartLesson(skipFirstQuiz);

            if (skipFirstQuiz)
            {
                this._introComment = this.IntroNoCardsComment;
            }
            else
            {
                this._introComment = this.IntroCardsComment;
            }

            if (this._introComment == null)
            {
                this.OnChatbotLessonDidFinishIntro?.Invoke(this);
            }
            else
            {
                // The intro shares this lesson's delegate, so its output reaches the same
                // receiver. Its end is forwarded as OnChatbotLessonDidFinishIntro.
                this._introComment.delegateImplementation = this.delegateImplementation;
                this._introComment.StartLesson();
                this._introComment.OnLessonEnded += delegate (AbstractLesson lesson)
                {
                    this.OnChatbotLessonDidFinishIntro?.Invoke(this);
                };

                this.ExecuteLessonStarted();
            }

            // Records Intro if the intro is running, otherwise Output, as the step type for the
            // first lessonReachedNextStep.
            this._previousItemType = this.CurrentQuizType;
        }

        public override async void Continue(string userInput)
        {
            if (this._introComment != null && !this._introComment.IsFinished)
            {
                this._introComment.Continue(userInput);
            }
            else
            {
                if (this._isEnd)
                {
                    // The first input after the end does not start the outro. It reports the last
                    // step, raises OnChatbotLessonWillStartOutro and hooks HandleOutroEnded. The
                    // outro itself starts through StartOutro, and later inputs go to its Continue.
                    if (this.OutroComment != null && !this.OutroComment.IsFinished)
                    {
                        if (this.OutroComment.IsStarted)
                        {
                            this.OutroComment.Continue(userInput);
                        }
                        else
                        {
                            this.OutroComment.delegateImplementation = this.delegateImplementation;
                            this.delegateImplementation.lessonReachedNextStep(this, this._previousItemType, this._previousItemIndex);
                            this.OnChatbotLessonWillStartOutro?.Invoke(this);
                            this.OutroComment.OnLessonEnded += this.HandleOutroEnded;
                        }
                    }
                    else
                    {
                        // With no outro, or a finished one, each input only raises
                        // OnChatbotLessonWillStartOutro again.
                        this.OnChatbotLessonWillStartOutro?.Invoke(this);
                    }
                }
                else
                {
                    //request the ui to show the input
                    if (userInput.IsEmpty() == true)
                    {
                        this.delegateImplementation.lessonRequestsInputUI();
                    }
                    else
                    //if the Lesson is not Over and we got User Input we will ask our Chat Bot for A Response
                    {
                        // The analyzer gets the text along with the current item index. A fallback
                        // reply keeps the user on the same step, and a regular reply advances it.
                        ChatBotResponse chatBotResponse = await this._chatBotAnalyzer.AnalyzeInputAsyncTask(userInput, this._itemIndex);
                        if (chatBotResponse.IsFallback == true)
                        {
                            this.HandleAnalyzerDidFinishFallback(chatBotResponse);
                        }
                        else
                        {
                            this.HandleAnalyzerDidFinishSuccess(chatBotResponse);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Opens the conversation and keeps the reply's audio base. It goes through the same
        /// success and fallback handlers as any later reply.
        /// </summary>
        public async void StartChatBot()
        {
            ChatBotResponse chatBotResponse = await this._chatBotAnalyzer.StartChatBotAsyncTask();
            this._baseAudioURL = chatBotResponse.BaseAudioURL;

            if (chatBotResponse.IsFallback == true)
            {
                this.HandleAnalyzerDidFinishFallback(chatBotResponse);
            }
            else
            {
                this.HandleAnalyzerDidFinishSuccess(chatBotResponse);
            }
        }

        /// <summary>
        /// Without an outro the lesson ends directly, with no ExecuteLessonCompleted call. With an
        /// outro, completion and end come from HandleOutroEnded after it finishes.
        /// </summary>
        public void StartOutro()
        {
            if (this.OutroComment == null)
            {
                this.ExecuteLessonEnded();
            }
            else
            {
                this.OutroComment.StartLesson();
            }
        }

        /// <summary>
        /// The order matters. The end state and item index are taken first, then the step that was
        /// left is reported from the saved fields, then those fields are refreshed. Only after that
        /// are the output and suggestions built and delivered.
        /// </summary>
        private async void HandleAnalyzerDidFinishSuccess(ChatBotResponse chatBotResponse)
        {
            this._isEnd = chatBotResponse.IsEnd;

            if (this._isEnd)
            {
                this.OnChatBotEnded?.Invoke(this);

                // When the bot ends with no outro, the lesson completes and ends here, but the
                // reply below is still delivered.
                if (this.OutroComment == null)
                {
                    this.ExecuteLessonCompleted();
                    this.ExecuteLessonEnded();
                }
            }

            this._itemIndex = chatBotResponse.ItemIndex;

            if (this._isLessonStarted == false)
            {
                this._isLessonStarted = true;
                this.OnChatBotStarted?.Invoke(this);
                if (this._introComment == null)
                {
                    this.ExecuteLessonStarted();
                }
            }
            else
            {
                this.delegateImplementation.lessonReachedNextStep(this, this._previousItemType, this._previousItemIndex);
            }

            this._previousItemIndex = this._itemIndex;
            // Read after _itemIndex changes. During the bot phase this is normally Output, because
            // the intro has finished by then.
            this._previousItemType = this.CurrentQuizType;


            OutputData outputData = new OutputData();
            // Each reply component becomes one output component, with its audio URL built from the
            // stored base.
            foreach (ChatBotOutputComponent item in chatBotResponse.ChatBotOutput)
            {
                outputData.Add(new OutputDataComponent()
                {
                    OutputTextMother = item.MotherText,
                    OutputTextTarget = item.TargetText,
                    OutputAudioURL = string.Format("{0}/{1}", this._baseAudioURL, item.AudioKey),
                    OutputPhoneticTextTarget = item.Phonetic,
                });
            }

            List<OutputData> suggestionOutput = new List<OutputData>();
            // Each suggestion becomes its own OutputData carrying the suggestion's emoji code.
            // Only the main reply's emoji is downloaded as a sprite.
            foreach (ChatBotOutput suggestion in chatBotResponse.Suggestions)
            {
                OutputData data = new OutputData();
                foreach (ChatBotOutputComponent item in suggestion)
                {
                    data.Add(new OutputDataComponent()
                    {
                        OutputAudioURL = string.Format("{0}/{1}", this._baseAudioURL, item.AudioKey),
                        OutputTextMother = item.MotherText,
                        OutputTextTarget = item.TargetText,
                        OutputPhoneticTextTarget = item.Phonetic
                    });
                }
                data.EmojiCode = suggestion.Emoji;
                suggestionOutput.Add(data);
            }
            
            // The sprite is null when the reply has no emoji code or the download reports an
            // error.
            outputData.EmojiSprite = await DownloadEmoji(chatBotResponse.EmojiCode);

            if (this._isStart == false)
            {
                this.delegateImplementation.lessonReachedSuccess(this, outputData);
            }
            // Suggestions are sent before the main output.
            this.delegateImplementation.lessonAddedSuggestions(this, suggestionOutput);
            this.delegateImplementation.lessonRequestsOutputData(this, outputData, true);

            if (this._isStart == true)
            {
                this._isStart = false;
            }
            
        }
        /// <summary>
        /// The address is the EMOJI_CDN_URL environment variable, or a built-in base when it is
        /// unset, then the lowercased code and ".png". For example, code "AB" ends in "ab.png".
        /// </summary>
        public static async Task<Sprite> DownloadEmoji(string emojiCode)
        {
            if (emojiCode == null)
                return null;

            string emojiURL = (System.Environment.GetEnvironmentVariable("EMOJI_CDN_URL") ?? "https://cdnjs.cloudflare.com/ajax/libs/emojione/2.2.7/assets/png/") + emojiCode.ToLower() + ".png";
            DebugHelper.Log(string.Format("Emoji: {0}", emojiURL), string.Empty);
            // A 1x1 placeholder that LoadImageIntoTexture replaces with the downloaded image at
            // its own size.
            var emojiTexture = new Texture2D(1, 1);
            using var www = new WWW(emojiURL);
            await www;
            if (!string.IsNullOrEmpty(www.error))
            {
                return null;
            }
            www.LoadImageIntoTexture(emojiTexture);
            // The pivot is at the centre of the full image.
            return Sprite.Create(emojiTexture, new Rect(0, 0, emojiTexture.width, emojiTexture.height), new Vector2(.5f, .5f));
        }
        /// <summary>
        /// Changes no step fields, so _itemIndex, _isEnd and the previous-step values stay as they
        /// were and the user retries the same step. No suggestions or emoji are produced.
        /// </summary>
        private async void HandleAnalyzerDidFinishFallback(ChatBotResponse chatBotResponse)
        {
            OutputData outputData = new OutputData();
            foreach (ChatBotOutputComponent item in chatBotResponse.ChatBotOutput)
            {
                outputData.Add(new OutputDataComponent()
                {
                    OutputTextMother = item.MotherText,
                    OutputTextTarget = item.TargetText,
                    OutputAudioURL = string.Format("{0}/{1}", this._baseAudioURL, item.AudioKey),
                    OutputPhoneticTextTarget = item.Phonetic
                });
            }

            this.delegateImplementation.lessonReachedRetry(this, outputData);
        }

        /// <summary>
        /// Only completion of the outro reaches this handler. It marks the lesson completed before
        /// ending it, matching the no-outro ending in the success handler.
        /// </summary>
        private void HandleOutroEnded(AbstractLesson lesson)
        {
            this.ExecuteLessonCompleted();
            this.ExecuteLessonEnded();
        }
    }

    public class Feedback
    {
        public string Text;
        public QuizType QuizType;
        public string url;
        public string AudioPath;
    }
}
