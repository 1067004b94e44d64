// Rules the lesson jobs rest on: the chatbot's answers parsed, and AssetBundleHelper's download lists.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.ootii.Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ValroBex.Core.ChatBot;
using Xunit;

/// <summary>Points the app's persistent data folder at a fresh temporary folder for each test.</summary>
public abstract class RulesDataFolder : IDisposable
{
    private readonly string _previous = Application.persistentDataPath;
    protected readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid())).FullName;

    protected RulesDataFolder() { Application.persistentDataPath = Folder; }

    public void Dispose()
    {
        Application.persistentDataPath = _previous;
        Directory.Delete(Folder, true);
    }
}

public class RulesDataTests : RulesDataFolder
{
    [Theory]
    [InlineData("\"1F604\"", "1f604")]
    [InlineData("\"null\"", null)]
    [InlineData("null", null)]
    public void ChatBotAnswerGivesTheItemOutputsSuggestionsAndFallback(string emoji, string emojiCode)
    {
        var json = JObject.Parse($$"""
        { "success": { "item_index": 1, "audio_base_url": "http://a/bot1", "match": "i am *", "emoji": {{emoji}}, "end": true,
          "outputs": [ { "output_id": 1, "audio": "i1.mp3", "text_m": "Wie geht's?", "text_t": "How are you?", "phonetic": "haʊ ɑː juː" } ],
          "suggestions": [ [ { "output_id": 1, "audio": "s1.mp3", "text_t": "Fine.", "emoji": "1f642" } ], [ { "output_id": 1, "audio": "s2.mp3", "text_t": "Bad." } ] ],
          "default_fallback": { "audio": "fb.mp3", "text_t": "Sorry?" } } }
        """);
        var response = new ChatBotResponse(json["success"], false);

        Assert.False(response.IsFallback);
        Assert.Equal((1, "http://a/bot1", "i am *", true), (response.ItemIndex, response.BaseAudioURL, response.MatchedText, response.IsEnd));
        var output = Assert.Single(response.ChatBotOutput);
        Assert.Equal((1, "i1.mp3", "Wie geht's?", "How are you?", "haʊ ɑː juː"), (output.ID, output.AudioKey, output.MotherText, output.TargetText, output.Phonetic));
        Assert.Equal(new[] { "1f642", "" }, response.Suggestions.Select(s => s.Emoji));
        Assert.Equal("Bad.", response.Suggestions[1][0].TargetText);
        Assert.Equal("Sorry?", Assert.Single(response.DefaultFallback).TargetText);
        Assert.Equal(emojiCode, response.EmojiCode);
    }

    [Fact]
    public void ChatBotFallbackGivesOnlyItsOutputs()
    {
        var json = JObject.Parse("""{ "fallback": { "outputs": [ { "output_id": 1, "audio": "fb.mp3", "text_t": "Sorry?" } ] } }""");
        var response = new ChatBotResponse(json["fallback"], true);

        Assert.True(response.IsFallback);
        Assert.Equal("fb.mp3", Assert.Single(response.ChatBotOutput).AudioKey);
        Assert.Null(response.Suggestions);
    }

    private static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    [Fact]
    public void ObjectWithItsChecksumIsNotDownloadedAgainAndAStaleOneIsDeletedAndListed()
    {
        var dir = AssetBundleHelper.GetARObjectsDirectoryPath();
        File.WriteAllText(Path.Combine(dir, "car"), "car v1");
        File.WriteAllText(Path.Combine(dir, "boat"), "boat v1");
        var lesson = JSONNode.Parse($$"""
        { "baseURL": "http://x/", "spawnItems": [
          { "name": "car", "url": "o/car", "checksum": "{{Md5("car v1")}}" },
          { "name": "boat", "url": "o/boat", "checksum": "{{Md5("boat v2")}}", "size": "12" } ] }
        """);

        var bundle = Assert.Single(AssetBundleHelper.GetListOfObjectsFromLesson(lesson));

        Assert.Equal(new AssetBundleHelper.DownloadBundle("http://x/o/boat", "boat", dir, 12), bundle);
        Assert.True(File.Exists(Path.Combine(dir, "car")));
        Assert.False(File.Exists(Path.Combine(dir, "boat")));
    }

    [Fact]
    public void AudioWithItsChecksumIsKeptOthersListedOnceAndLeftoversDeleted()
    {
        var dir = AssetBundleHelper.GetARAudioPath("9");
        foreach (var (name, content) in new[] { ("m1", "m1"), ("t1", "t1 v1"), ("stale", "") })
            File.WriteAllText(Path.Combine(dir, name), content);
        var lesson = JSONNode.Parse($$"""
        { "id": "9", "baseURL": "http://x/", "correctFeedback": [ { "url": "a/o1.mp3" } ],
          "quizzes": [ { "mother": { "url": "a/m1.mp3", "checksum": "{{Md5("m1")}}" },
                         "target": { "url": "a/t1.mp3", "checksum": "{{Md5("t1 v2")}}" }, "outro": { "url": "a/o1.mp3" } } ] }
        """);

        var bundles = AssetBundleHelper.GetListOfAudiosFromLesson(lesson);

        Assert.Equal(new[] { ("o1", "http://x/a/o1.mp3"), ("t1", "http://x/a/t1.mp3") }, bundles.Select(b => (b.Name, b.URL)));
        Assert.Equal(new[] { "m1" }, Directory.GetFiles(dir).Select(Path.GetFileName));
    }

    [Fact]
    public void NamesThatLeaveTheFolderAreRefusedAndNothingOutsideIsDeleted()
    {
        var root = AssetBundleHelper.GetARResourcePath();
        var outsideObjects = Path.Combine(root, "keep");
        var outsideAudio = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "x")).FullName, "keep");
        File.WriteAllText(outsideObjects, "");
        File.WriteAllText(outsideAudio, "");

        Assert.Empty(AssetBundleHelper.GetListOfObjectsFromLesson(JSONNode.Parse("""{ "spawnItems": [ { "name": "../keep", "url": "o/keep" } ] }""")));
        Assert.Empty(AssetBundleHelper.GetListOfAudiosFromLesson(JSONNode.Parse("""{ "id": "../x", "quizzes": [ { "mother": { "url": "a/m.mp3" } } ] }""")));
        Assert.True(File.Exists(outsideObjects));
        Assert.True(File.Exists(outsideAudio));
    }
}
