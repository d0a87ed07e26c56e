using System;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class UiTests : GameTest
{
    private static float Bus()
    {
        RuntimeManager.GetBus("bus:/").getVolume(out float volume);
        return volume;
    }

    [Fact] // Job 12: the menu fades in; Quit fades out and quits; Play fades out and loads the game.
    public void MenuFadesThenQuitsOrPlays()
    {
        int quits = 0;
        Action quit = () => quits++;
        Application.quitting += quit;
        Load(Scenes.MenuName);
        Scenes.MenuScene m = Scenes.Menu;
        Host.Run(0.25f);
        Assert.InRange(m.Fade.alpha, 0.3f, 0.7f);
        Host.Run(0.35f);
        Assert.Equal(0f, m.Fade.alpha);
        Assert.False(m.Fade.blocksRaycasts);
        m.Controller.Quit();
        Host.Run(1.1f);
        Application.quitting -= quit;
        Assert.Equal(1, quits);
        Assert.Equal(1f, m.Fade.alpha);
        Load(Scenes.MenuName);
        Scenes.Menu.Controller.Play();
        Host.Run(1.4f);
        Assert.Equal(Scenes.MenuName, Scene());
        Host.Run(0.2f);
        Assert.Equal(Scenes.GameName, Scene());
    }

    [Fact] // Once Play or Quit has begun further presses are ignored; a blank game scene name loads nothing.
    public void MenuIgnoresRepeatsAndBlankScene()
    {
        int quits = 0;
        Action quit = () => quits++;
        Application.quitting += quit;
        Load(Scenes.MenuName);
        MainMenuController c = Scenes.Menu.Controller;
        AudioSource sfx = Scenes.Make("Sfx").AddComponent<AudioSource>();
        Host.Set(c, "sfxSource", sfx);
        c.Play();
        c.Quit();
        c.Play();
        Host.Run(1.6f);
        Application.quitting -= quit;
        Assert.Equal(0, quits);
        Assert.Single(sfx.played);
        Assert.Equal(Scenes.GameName, Scene());
        Load(Scenes.MenuName);
        var config = ScriptableObject.CreateInstance<MainMenuConfig>();
        config.GameSceneName = " ";
        Host.Set(Scenes.Menu.Controller, "config", config);
        int made = RuntimeManager.Instances.Count;
        Scenes.Menu.Controller.Play();
        Host.Run(2f);
        Assert.Equal(made, RuntimeManager.Instances.Count);
        Assert.Equal(Scenes.MenuName, Scene());
        Assert.Equal(1f, Scenes.Menu.Fade.alpha);
    }

    [Fact] // Job 13: the options panel shows and hides; sliders set labels, the mixer's dB and the FMOD bus.
    public void OptionsSlidersSetVolumes()
    {
        Load(Scenes.MenuName);
        Scenes.MenuScene m = Scenes.Menu;
        Assert.True(m.Options.IsHidden());
        Assert.Equal("85%", m.MusicLabel.text);
        m.Options.Show();
        Assert.False(m.Options.IsHidden());
        m.MusicSlider.value = 0.5f;
        m.SfxSlider.value = 0.1f;
        Assert.Equal("50%", m.MusicLabel.text);
        Assert.Equal("10%", m.SfxLabel.text);
        Assert.Equal(0.5f, Bus());
        m.Mixer.GetFloat("SFXVolume", out float db);
        Assert.Equal(-20f, db, 3);
        m.Options.Toggle();
        Assert.True(m.Options.IsHidden());
    }

    [Fact] // 0 maps to -80 dB, a saved value comes back, changes before Awake are ignored, an unknown bus only warns.
    public void OptionsVolumeRules()
    {
        Load(Scenes.MenuName);
        Scenes.Menu.MusicSlider.value = 0.3f;
        Scenes.Menu.SfxSlider.value = 0f;
        Scenes.Menu.Mixer.GetFloat("SFXVolume", out float db);
        Assert.Equal(-80f, db);
        Load(Scenes.MenuName);
        Assert.Equal(0.3f, Scenes.Menu.MusicSlider.value);
        Assert.Equal("30%", Scenes.Menu.MusicLabel.text);
        Slider music = null;
        Host.Build(() =>
        {
            GameObject go = Scenes.Make("Options");
            music = go.AddComponent<Slider>();
            Scenes.Add<OptionsPanelController>(go, ("musicVolumeSlider", music), ("fmodMasterBusPath", "bus:/Missing"))
                .OnMusicVolumeChanged(0.6f);
        });
        Assert.Equal(0.3f, music.value);
        music.value = 0.9f;
        Assert.Equal(0.3f, Bus());
    }

    [Fact] // Job 14: the Pause action stops time and gameplay; a second press resumes both.
    public void PauseTogglesTimeAndGameplay()
    {
        Scenes.GameScene g = StartGame();
        Press("Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(g.Guard.Brain.enabled || g.Possess.enabled);
        Press("Pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(g.Guard.Brain.enabled && g.Possess.enabled);
    }

    [Fact] // Disabling the controller while paused restores time and gameplay and stops listening.
    public void PauseEndsWhenDisabled()
    {
        Scenes.GameScene g = StartGame();
        Press("Pause");
        g.Pause.enabled = false;
        Assert.Equal(1f, Time.timeScale);
        Assert.True(g.PlayerBase.enabled);
        Press("Pause");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact] // Job 15: a line types out over time in its colour; a click on a finished line moves on, the last closes.
    public void DialogTypesAndAdvances()
    {
        Load(Scenes.GameName);
        Scenes.GameScene g = Scenes.Game;
        string first = g.Sequence.Lines[0].Text;
        g.Dialog.StartDialog(g.Sequence);
        Host.Run(0.1f);
        Assert.InRange(g.DialogText.text.Length, 1, first.Length - 1);
        Assert.StartsWith(g.DialogText.text, first);
        Host.Run(0.4f);
        Assert.Equal(first, g.DialogText.text);
        Click();
        Assert.Equal(Color.red, g.DialogText.color);
        Host.Run(1f);
        Assert.Equal(g.Sequence.Lines[1].Text, g.DialogText.text);
        Click();
        Assert.False(g.Dialog.gameObject.activeInHierarchy);
    }

    [Fact] // A click mid-line completes it and the next advances; an empty sequence finishes at once.
    public void DialogClicksAndEmptySequence()
    {
        Load(Scenes.GameName);
        Scenes.GameScene g = Scenes.Game;
        g.Dialog.StartDialog(g.Sequence);
        Click();
        Assert.Equal(g.Sequence.Lines[0].Text, g.DialogText.text);
        Click();
        Assert.StartsWith(g.DialogText.text, g.Sequence.Lines[1].Text);
        int started = 0, finished = 0;
        g.Dialog.onDialogStarted.AddListener(() => started++);
        g.Dialog.onDialogFinished.AddListener(() => finished++);
        g.Dialog.StartDialog(ScriptableObject.CreateInstance<DialogSequence>());
        Assert.Equal((0, 1), (started, finished));
        Assert.False(g.Dialog.gameObject.activeInHierarchy);
    }

    [Fact] // Job 16: gameplay stays off through the intro and its dialog and starts when the dialog ends.
    public void GateHoldsGameplayUntilDialogEnds()
    {
        Load(Scenes.GameName);
        Scenes.GameScene g = Scenes.Game;
        Behaviour[] gameplay = { g.Guard.Brain, g.Civilian.Brain, g.Possess, g.PlayerBase };
        Host.Run(5f);
        Assert.True(g.Dialog.gameObject.activeInHierarchy);
        Click();
        Click();
        Assert.DoesNotContain(gameplay, b => b.enabled);
        Click();
        Assert.All(gameplay, b => Assert.True(b.enabled));
    }

    [Fact] // Job 17: the intro fades in, plays the video until a held click skips it, then opens the dialog.
    public void IntroFadesSkipsVideoAndOpensDialog()
    {
        Load(Scenes.GameName);
        Scenes.GameScene g = Scenes.Game;
        Assert.False(g.Dialog.gameObject.activeInHierarchy);
        Host.Run(0.5f);
        Assert.InRange(g.IntroFade.alpha, 0.4f, 0.6f);
        Host.Run(0.6f);
        Assert.Equal(0f, g.IntroFade.alpha);
        Assert.True(g.Video.isPlaying);
        Mouse.current.leftButton.Press();
        Host.Run(2.1f);
        Mouse.current.leftButton.Release();
        Assert.False(g.Video.isPlaying);
        Assert.False(g.Video.gameObject.activeSelf);
        Assert.True(g.Dialog.gameObject.activeInHierarchy);
        Assert.NotEmpty(g.DialogText.text);
        Assert.StartsWith(g.DialogText.text, g.Sequence.Lines[0].Text);
    }

    [Fact] // A release mid-hold restarts the skip count, so only an unbroken hold skips the video.
    public void IntroSkipNeedsUnbrokenHold()
    {
        Load(Scenes.GameName);
        Scenes.GameScene g = Scenes.Game;
        g.Video.clip.length = 10;
        Host.Run(1.1f);
        Mouse.current.leftButton.Press();
        Host.Run(1.5f);
        Mouse.current.leftButton.Release();
        Host.Frame();
        Mouse.current.leftButton.Press();
        Host.Run(1.5f);
        Assert.True(g.Video.isPlaying);
        Host.Run(0.6f);
        Assert.False(g.Video.isPlaying);
    }
}
