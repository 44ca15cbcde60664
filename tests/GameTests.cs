/*
 * Checks the scripts that run a round: GameDecider picking and switching on a game, the sticker's
 * drag, the character's reactions, the sounds and the network check. Most tests build the scene at
 * a level, run a frame, send messages through the dispatcher and then read which games are active,
 * what was heard or what was logged. Heard lists the data of every message of a type sent after it
 * is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
    [Fact]
    public void TheDeciderStartsTheChosenGame()
    {
        var started = Heard("MissingNumGame");
        // Level 3 indexes GameScene.games to MissingNumGame, and only that game may be active.
        Build(3);
        EngineHost.Frame();
        Assert.Single(started);
        Assert.Equal(3, scene.gameDecider.levelNum);
        Assert.Equal(new[] { "MissingNumGame" }, GameScene.games.Where(Active));
        Assert.True(Active("GameBoard"));
        Assert.False(Active("Oblong"));
        // Starting a game turns the music down to 0.1.
        Assert.Equal(0.1f, scene.music.gameObject.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void ABubbleGameHidesTheBoardAndLevelTwelvePicksAnyOfTheFirstEleven()
    {
        Build(0);
        EngineHost.Frame();
        // The bubble game shows the Oblong and hides the GameBoard, the reverse of the other
        // games.
        Assert.True(Active("BubbleGame") && Active("Oblong"));
        Assert.False(Active("GameBoard"));

        // Level 12 picks at random; over 60 decisions there must be more than one pick, always at
        // an index from 0 to 10, so the twelfth game is never chosen.
        scene.mainApp.levelNumber = 12;
        var picked = new HashSet<int>();
        for (int i = 0; i < 60; i++)
        {
            Send("GameDecider", 1);
            picked.Add(scene.gameDecider.levelNum);
            Assert.Equal(new[] { GameScene.games[scene.gameDecider.levelNum] }, GameScene.games.Where(Active));
        }
        Assert.True(picked.Count > 1 && picked.Max() <= 10);
    }

    [Fact]
    public void AStickerFollowsTheMouseAndDropsItsNumber()
    {
        Build(5);
        var sticker = scene.sticker.gameObject;
        Assert.Equal((120f, 80f), (sticker.GetComponent<BoxCollider2D>().size.x, sticker.GetComponent<BoxCollider2D>().size.y));
        EngineHost.Frame();
        var drops = Heard("FistLetterDrop");
        // Pressing at (10,10) and dragging to (50,70) moves the sticker by the pointer's travel,
        // giving (40,60).
        EngineHost.Mouse(sticker, "OnMouseDown", new Vector3(10, 10, 0));
        EngineHost.Mouse(sticker, "OnMouseDrag", new Vector3(50, 70, 0));
        Assert.Equal((40f, 60f), (sticker.transform.position.x, sticker.transform.position.y));
        EngineHost.Mouse(sticker, "OnMouseUp", new Vector3(50, 70, 0));
        // The drop reports the sticker's spriteNumber of 4.
        Assert.Equal(new object[] { 4 }, drops);
    }

    [Fact]
    public void MatchGamesGetTheDragAndOtherGamesLeaveTheStickerAlone()
    {
        Build(8);
        EngineHost.Frame();
        var sticker = scene.sticker.gameObject;
        // In the number match game the sticker only forwards its mouse steps: Down carries the
        // sticker, Drag and Up the pointer positions, and the sticker itself stays where it is.
        var heard = new[] { "Down", "Drag", "Up" }.Select(step => Heard("NumberMatchGame" + step)).ToArray();
        EngineHost.Mouse(sticker, "OnMouseDown", new Vector3(0, 0, 0));
        EngineHost.Mouse(sticker, "OnMouseDrag", new Vector3(30, 40, 0));
        EngineHost.Mouse(sticker, "OnMouseUp", new Vector3(35, 45, 0));
        Assert.Same(sticker, heard[0].Single());
        Assert.Equal(30f, ((Vector3)heard[1].Single()).x);
        Assert.Equal(45f, ((Vector3)heard[2].Single()).y);
        Assert.Equal(0f, sticker.transform.position.x);

        // After switching to level 1 the same drag is neither forwarded nor moves the sticker, so
        // each list still holds one message.
        scene.mainApp.levelNumber = 1;
        Send("GameDecider", 1);
        EngineHost.Mouse(sticker, "OnMouseDown", new Vector3(0, 0, 0));
        EngineHost.Mouse(sticker, "OnMouseDrag", new Vector3(30, 40, 0));
        EngineHost.Mouse(sticker, "OnMouseUp", new Vector3(30, 40, 0));
        Assert.Equal(0f, sticker.transform.position.x);
        Assert.All(heard, messages => Assert.Single(messages));
    }

    [Fact]
    public void TheCharacterReactsToAnswers()
    {
        Build();
        Send("OnCorrect", 0);
        Assert.Equal("Animator Character plays Yes", LastLog("Animator"));
        Send("OnWrong", 0);
        Assert.Equal("Animator Character plays No", LastLog("Animator"));

        // the character hidden and shown again still reacts
        scene.character.gameObject.SetActive(false);
        scene.character.gameObject.SetActive(true);
        Send("OnCorrect", 0);
        Assert.Equal("Animator Character plays Yes", LastLog("Animator"));
    }

    [Fact]
    public void TheButtonSoundPlaysAndASecondAudioManagerGoes()
    {
        Build();
        EngineHost.Frame();
        Send("PopButton", 1);
        Assert.True(scene.audioManager.gameObject.GetComponent<AudioSource>().isPlaying);
        // A second AudioManager is gone after a frame, while the scene's first one survives.
        var second = new GameObject("AudioManager");
        second.AddComponent<AudioManager>();
        EngineHost.Frame();
        Assert.False(second);
        Assert.True(scene.audioManager);
    }

    [Fact]
    public void AnswerSoundsPlayTheirClips()
    {
        Build();
        EngineHost.Frame();
        var source = scene.audioFx.gameObject.GetComponent<AudioSource>();
        Send("AUDIOFXCORRECT", 0);
        Assert.True(source.isPlaying);
        // Correct and wrong answers load the clips named correct and mini-wrong onto the same
        // source.
        Assert.Equal("correct", source.clip.name);
        Send("AUDIOFXWRONG", 0);
        Assert.Equal("mini-wrong", source.clip.name);
    }

    [Fact]
    public void TheNetworkCheckTellsWhetherItsAddressAnswers()
    {
        WriteAds(100, 0, 0);
        var answers = Heard("OnNetWorkCheck");
        Build();
        // The check answers true while ads.json is served and, pointed at an absent file, false.
        Run(() => answers.Count == 1);
        Assert.Equal(true, answers[0]);

        EngineHost.Clear();
        Build();
        scene.netCheck.url = Server + "missing.json";
        Run(() => answers.Count == 2);
        Assert.Equal(false, answers[1]);
    }
}
