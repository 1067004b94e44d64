// Rules the lesson jobs rest on: the chatbot's answers parsed, the device's language, and AssetBundleHelper's download lists.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.ootii.Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ValroBex.Core.ChatBot;
using ValroBex.Foundation;
using Xunit;

// The app's persistent data folder: a fresh temporary folder for each test.
public abstract class RulesDataFolder : IDisposable
{
    private readonly string _previous = Application.persistentDataPath;
    private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid())).FullName;

    protected RulesDataFolder() { Application.persistentDataPath = _folder; }

    public void Dispose() { Application.persistentDataPath = _previous; Directory.Delete(_folder, true); }
}

public class RulesDataTests : RulesDataFolder
{
    [Theory]
    [InlineData("\"1F604\"", "1f604")]
    [InlineData("\"null\"", null)]
    [InlineData("null", null)]
    public void ChatBotAnswerIsParsed(string emoji, string emojiCode)
    {
        var response = new ChatBotResponse(JObject.Parse($$"""
        { "item_index": 1, "audio_base_url": "http://a/", "match": "i am *", "emoji": {{emoji}}, "end": true,
          "outputs": [ { "output_id": 1, "audio": "i1.mp3", "text_t": "Hi?" } ],
          "suggestions": [ [ { "audio": "s1.mp3", "emoji": "1f642" } ], [ { "audio": "s2.mp3" } ] ], "default_fallback": { "audio": "fb.mp3" } }
        """), false);

        Assert.Equal((1, "http://a/", "i am *", true, emojiCode), (response.ItemIndex, response.BaseAudioURL, response.MatchedText, response.IsEnd, response.EmojiCode));
        var output = Assert.Single(response.ChatBotOutput);
        Assert.Equal((1, "i1.mp3", "Hi?"), (output.ID, output.AudioKey, output.TargetText));
        Assert.Equal("s1.mp3 1f642|s2.mp3 ", string.Join("|", response.Suggestions.Select(s => s[0].AudioKey + " " + s.Emoji)));
        Assert.Equal("fb.mp3", Assert.Single(response.DefaultFallback).AudioKey);
    }

    [Fact]
    public void ChatBotFallbackGivesOnlyItsOutputs()
    {
        var response = new ChatBotResponse(JObject.Parse("""{ "outputs": [ { "audio": "fb.mp3" } ] }"""), true);
        Assert.True(response.IsFallback);
        Assert.Equal("fb.mp3", Assert.Single(response.ChatBotOutput).AudioKey);
        Assert.Null(response.Suggestions);
    }

    [Fact]
    public void ChatBotFallbackPrintsItsOutputs()
    {
        var response = new ChatBotResponse(JObject.Parse("""{ "outputs": [ { "audio": "fb.mp3" } ] }"""), true);
        Assert.Contains("Audio key: fb.mp3", response.ToString());
    }

    [Fact]
    public void DeviceInChineseOrIndonesianGivesThatLanguage()
    {
        Assert.Equal((Language.Chinese, Language.Indonesian),
            (LanguageExtension.ConvertSystemLanguageToLanguage(SystemLanguage.ChineseSimplified), LanguageExtension.ConvertSystemLanguageToLanguage(SystemLanguage.Indonesian)));
    }

    private static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    private static void Write(string folder, params string[] names)
    {
        foreach (var name in names) File.WriteAllText(Path.Combine(folder, name), name);
    }

    [Fact]
    public void ObjectsWithTheirChecksumAreSkippedStaleOnesDeleted()
    {
        var dir = AssetBundleHelper.GetARObjectsDirectoryPath();
        Write(dir, "car", "boat");
        var bundle = Assert.Single(AssetBundleHelper.GetListOfObjectsFromLesson(JSONNode.Parse($$"""
        { "baseURL": "http://x/", "spawnItems": [ { "name": "car", "url": "o/car", "checksum": "{{Md5("car")}}" },
          { "name": "boat", "url": "o/boat", "checksum": "{{Md5("boat v2")}}", "size": "12" } ] }
        """)));

        Assert.Equal(new AssetBundleHelper.DownloadBundle("http://x/o/boat", "boat", dir, 12), bundle);
        Assert.Equal(new[] { "car" }, Directory.GetFiles(dir).Select(Path.GetFileName));
    }

    [Fact]
    public void AudiosWithTheirChecksumAreKeptLeftoversDeleted()
    {
        var dir = AssetBundleHelper.GetARAudioPath("9");
        Write(dir, "m1", "t1", "stale");
        var bundles = AssetBundleHelper.GetListOfAudiosFromLesson(JSONNode.Parse($$"""
        { "id": "9", "baseURL": "http://x/", "correctFeedback": [ { "url": "a/o1.mp3" } ], "quizzes": [ {
          "mother": { "url": "a/m1.mp3", "checksum": "{{Md5("m1")}}" }, "target": { "url": "a/t1.mp3", "checksum": "{{Md5("t1 v2")}}" },
          "outro": { "url": "a/o1.mp3" } } ] }
        """));

        Assert.Equal(new[] { "o1 http://x/a/o1.mp3", "t1 http://x/a/t1.mp3" }, bundles.Select(b => b.Name + " " + b.URL));
        Assert.Equal(new[] { "m1" }, Directory.GetFiles(dir).Select(Path.GetFileName));
    }

    [Fact]
    public void NamesLeavingTheFolderAreRefused()
    {
        var root = AssetBundleHelper.GetARResourcePath();
        Write(root, "keep");
        Write(Directory.CreateDirectory(Path.Combine(root, "x")).FullName, "keep");

        Assert.Empty(AssetBundleHelper.GetListOfObjectsFromLesson(JSONNode.Parse("""{ "spawnItems": [ { "name": "../keep", "url": "o/keep" } ] }""")));
        Assert.Empty(AssetBundleHelper.GetListOfAudiosFromLesson(JSONNode.Parse("""{ "id": "../x", "quizzes": [ { "mother": { "url": "a/m.mp3" } } ] }""")));
        Assert.True(File.Exists(Path.Combine(root, "keep")) && File.Exists(Path.Combine(root, "x", "keep")));
    }
}
