using System;
using System.Threading.Tasks;
using Stubs.Servers;
using ValroBex.Core.ChatBot;
using ValroBex.Core.MutiLanguage;
using Xunit;

namespace Tests
{
    // The chatbot requests of the chat-bot lesson, against the chatbot stand-in.
    public class ChatBotAnalyzerTests
    {
        [Fact]
        public async Task ARequestNotAnsweredWithinTheTimeoutGivesAFallback()
        {
            SceneRun.Open("host-bot.json");
            StandInServers.ChatbotDelay = TimeSpan.FromSeconds(2);
            try
            {
                var analyzer = new ChatBotAnalyzer { BotID = 1, MotherLanguage = Language.German, TimeoutSeconds = 0.3f };
                var response = await analyzer.StartChatBotAsyncTask();
                Assert.True(response.IsFallback);
            }
            finally
            {
                StandInServers.ChatbotDelay = TimeSpan.Zero;
            }
        }

        [Fact]
        public async Task ARequestTheServerRefusesGivesAFallback()
        {
            SceneRun.Open("host-bot.json");
            var analyzer = new ChatBotAnalyzer { BotID = 99, MotherLanguage = Language.German }; // no such bot: 404
            var request = analyzer.StartChatBotAsyncTask();
            Assert.Same(request, await Task.WhenAny(request, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.True(request.Result.IsFallback);
        }

        [Fact]
        public async Task ALanguageLeftAtNoneIsRefused()
        {
            var analyzer = new ChatBotAnalyzer { BotID = 1, TargetLanguage = Language.None };
            await Assert.ThrowsAsync<ArgumentException>(() => analyzer.AnalyzeInputAsyncTask("hello", 0));
        }
    }
}
