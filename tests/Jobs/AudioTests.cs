/*
 * Checks the sound channels against the mute toggle, the background track expected in each phase
 * of the game, and the ducking of music under a war stinger. Volumes are read per channel from
 * SoundManager, and Music narrows SoundManager.playing to the background channel. The mute state
 * lives in the session, and the toggle shows only the button that switches away from the current
 * state, _on while sound plays and _off while muted.
 */
using System.Linq;
using Filament.Audio;
using UnityEngine;
using Xunit;

public class AudioTests : SceneTest
{
	[Fact]
	public void MuteAndUnmute()
	{
		StartNewGame();
		Assert.Contains("MidCanvas/HudView/MuteToggle/_on [button]", Look());

		// Muting sets all three channels to zero and swaps the visible button to _off.
		Click("MidCanvas/HudView/MuteToggle/_on");
		Assert.True(Game.instance.session.muted);
		Assert.Equal(0f, SoundManager.GetVolume(SoundChannel.BG));
		Assert.Equal(0f, SoundManager.GetVolume(SoundChannel.SFX));
		Assert.Equal(0f, SoundManager.GetVolume(SoundChannel.VOICE));
		Assert.Contains("MidCanvas/HudView/MuteToggle/_off [button]", Look());
		Assert.DoesNotContain("MuteToggle/_on", Look());

		Click("MidCanvas/HudView/MuteToggle/_off");
		Assert.False(Game.instance.session.muted);
		// Unmuting brings the music back to the game's target music volume rather than 1; effects
		// and voice go back to 1.
		Assert.Equal(Game.instance.targetMusicVolume, SoundManager.GetVolume(SoundChannel.BG));
		Assert.Equal(1f, SoundManager.GetVolume(SoundChannel.SFX));
		Assert.Equal(1f, SoundManager.GetVolume(SoundChannel.VOICE));
		Assert.Contains("MidCanvas/HudView/MuteToggle/_on [button]", Look());
	}

	[Fact]
	public void MutedGameKeepsTheMusicSilent()
	{
		StartNewGame();
		DismissAide();
		Click("MidCanvas/HudView/MuteToggle/_on");

		Input("startwar true");
		Input("addtask Military01");
		Engine.Run(2f);

		// The stinger is still recorded as played while muted, and the music channel stays at zero
		// rather than being restored after it.
		Assert.Contains(SoundManager.played, sound => sound.name == "war_drums");
		Assert.Equal(0f, SoundManager.GetVolume(SoundChannel.BG));
	}

	[Fact]
	public void MusicFollowsEachPhase()
	{
		// Before any click, only the intro track plays on the title menu.
		Assert.Equal(new string[] { "Executive Command Intro" }, Music());

		Click("MidCanvas/TitleMenuView/_buttonNewGame");
		Click("FrontCanvas/GenericMessageView/_okayButton");
		Engine.Run(3f);
		Assert.Equal(new string[] { "Executive Command Brass Loop" }, Music());

		Click("MidCanvas/AvatarSelectionView/Avatar7/_toggle");
		Click("MidCanvas/AvatarSelectionView/_buttonConfirm");
		Engine.Run(5f);
		Assert.Equal(new string[] { "news_jingle" }, Music());

		ContinueIntermission();
		Assert.Equal(new string[] { "Executive Command Level" }, Music());

		Input("startwar true");
		// While at war, the next intermission again plays the news jingle, and the turn after it
		// uses the war track instead of the level track.
		Input("endturn");
		Assert.Equal(new string[] { "news_jingle" }, Music());
		ContinueIntermission();
		Assert.Equal(new string[] { "Executive Command War" }, Music());
	}

	[Fact]
	public void StingerDucksTheMusicUntilItEnds()
	{
		StartNewGame();
		DismissAide();
		Input("startwar true");
		// Baseline music volume after the war has started, before any stinger.
		float volume = SoundManager.GetVolume(SoundChannel.BG);

		// One step after the crisis is added, the drums are playing and the music is below the
		// baseline.
		Program.HandleInput("addtask Military01");
		Engine.Step();
		Assert.Contains(SoundManager.played, sound => sound.name == "war_drums");
		Assert.True(SoundManager.GetVolume(SoundChannel.BG) < volume);

		// After 1.5 seconds the drums have ended and the music is back at exactly the baseline.
		Engine.Run(1.5f);
		Assert.DoesNotContain(SoundManager.playing, sound => sound.name == "war_drums");
		Assert.Equal(volume, SoundManager.GetVolume(SoundChannel.BG));
	}

	/// <summary>
	/// Assert.Equal on these arrays checks order and count, so each phase expects exactly one
	/// background sound playing.
	/// </summary>
	private static string[] Music()
	{
		return SoundManager.playing.Where(sound => sound.channel == SoundChannel.BG).Select(sound => sound.name).ToArray();
	}
}
