/*
 * The tests drive the program the way the start does: each lays out the launcher through Player,
 * types clicks, keys and frame counts through Player.Command, then reads the scripts' fields or
 * what Console printed. Scene, GUI, Input and Time all keep their state in static fields, and the
 * tests share those and the process's current directory, so parallel runs are switched off for the
 * whole assembly. Run gives each test a fresh working directory, where playerprefs.txt and
 * playtomic_scores.txt start absent, and puts the launcher's statics back. Start, Game and Printed
 * are the helpers the test classes build on.
 */
using System;
using System.IO;
using System.Reflection;
using Ralvelia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new run of the program would: in a directory of its own, with the
/// launcher's static choices at their first values.
/// </summary>
public abstract class Run
{
	protected Run()
	{
		// Both stubbed stores write their files relative to the current directory, so a new empty
		// temporary directory keeps earlier tests' files out.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Restart();
	}

	/// <summary>
	/// Also called in QuitSavesTheChoicesForTheNextStart to act as a new process: the statics go
	/// back, but the directory and its playerprefs.txt stay.
	/// </summary>
	protected static void Restart()
	{
		UnityLoadingScreen.res_index = -1;
		UnityLoadingScreen.fullscreen = false;
		UnityLoadingScreen.custom = true;
		UnityLoadingScreen.custom_index = 2;
		// LauncherTests.Launch sets this back to 0 before each LoadLauncher too, and
		// StartUpPicksAResolutionAndTheLargestPreset expects LoadLauncher to leave 2 or 4 here.
		UnityLoadingScreen.CUSTOM_MAX = 0;
		UnityLoadingScreen.bloom = true;
		UnityLoadingScreen.particles = true;
	}

	/// <summary>
	/// The launcher at one display mode, the clicks and START GAME, then frames until scene 1 runs.
	/// </summary>
	protected static UnityManager Start(string mode, params string[] clicks)
	{
		Player.LoadLauncher(mode);
		foreach(string click in clicks){
			Player.Command("click "+click);
		}
		Player.Command("click START GAME");
		// The click already ran one frame, so sixteen more make 17. The quarter-second test finds
		// no Manager after 1+14 frames and one after 1+16. LoadGame sets level_asked back to -1,
		// so the remaining frames do not lay the scene out again.
		Player.Command("frames 16");
		// If scene 1 has not loaded, Find gives null and this line throws, which fails the test.
		return (UnityManager)GameObject.Find("Manager").GetComponent(typeof(UnityManager));
	}

	protected static RGame Game(UnityManager manager)
	{
		// game is a private instance field of UnityManager, so reflection reaches it to get at
		// RGame's public sb_ fields.
		return (RGame)typeof(UnityManager).GetField("game", BindingFlags.NonPublic|BindingFlags.Instance).GetValue(manager);
	}

	/// <summary>
	/// What is printed, the speakers' lines among it, while action runs.
	/// </summary>
	protected static string Printed(Action action)
	{
		// AudioSource.Sound and Debug.Log write to Console, so the sounds an action makes come
		// back in this string, together with Player.Command's listing of widgets and quads.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		action();
		Console.SetOut(console);
		return printed.ToString();
	}
}

public class LauncherTests : Run
{
	private static void Launch(int stored_index, params string[] modes)
	{
		// Flushed to playerprefs.txt so that the launcher's Awake, which LoadLauncher calls, reads
		// this index back.
		PreviewLabs.PlayerPrefs.SetInt("LAUNCHER_RESOLUTION", stored_index);
		PreviewLabs.PlayerPrefs.Flush();
		UnityLoadingScreen.CUSTOM_MAX = 0;
		Player.LoadLauncher(modes);
	}

	[Fact]
	public void StartUpPicksAResolutionAndTheLargestPreset()
	{
		Launch(0, "800x600", "1024x768", "1280x720");
		Assert.Equal(0, UnityLoadingScreen.res_index);
		Assert.Equal(2, UnityLoadingScreen.CUSTOM_MAX);
		Launch(3, "800x600", "1280x720", "1920x1080");
		Assert.Equal(1, UnityLoadingScreen.res_index);
		Assert.Equal(4, UnityLoadingScreen.CUSTOM_MAX);
		Launch(-1, "1024x768", "1440x900", "2560x1080");
		Assert.Equal(1, UnityLoadingScreen.res_index);
		// Restart left custom_index at 2, and with these two small modes it is expected to come
		// out 0.
		Launch(-1, "640x480", "800x600");
		Assert.Equal(0, UnityLoadingScreen.custom_index);
	}

	[Fact]
	public void ChoicesShowEachSizeOnceAndKeepCustomWindowed()
	{
		// Indices 0 and 1 are both 1280x720, and 2 and 3 are both 1600x900. The expected trace is:
		// >> from 0 lands on 2, >> from 2 wraps to 0, << from 0 lands on 3, << from 3 lands on 1.
		// Each press moves to the other size, landing on its first index going forward and its
		// last going back.
		Launch(0, "1280x720", "1280x720", "1600x900", "1600x900");
		// Restart leaves custom on, so STANDARD comes first; after it, the arrows are expected to
		// step res_index rather than custom_index.
		Player.Command("click STANDARD");
		int[] shown = new int[4];
		for(int i=0; i<4; ++i){
			Player.Command(i < 2 ? "click >>" : "click <<");
			shown[i] = UnityLoadingScreen.res_index;
		}
		Assert.Equal(new[]{ 2, 0, 3, 1 }, shown);
		Player.Command("click FULL SCREEN");
		Assert.True(UnityLoadingScreen.fullscreen);
		Player.Command("click CUSTOM");
		Assert.False(UnityLoadingScreen.fullscreen);
		Assert.Contains("box NOT IN CUSTOM", GUI.widgets);
		Player.Command("click >>");
		Player.Command("click >>");
		Assert.Equal(0, UnityLoadingScreen.custom_index);
		// After two presses forward reach 0, one press back is expected to wrap round to 3.
		Player.Command("click <<");
		Assert.Equal(3, UnityLoadingScreen.custom_index);
	}

	[Fact]
	public void StartGameSetsTheChoiceAndLoadsAfterAQuarterSecond()
	{
		Launch(1, "800x600", "1024x768");
		// The click's own frame already sets Screen through SetResolution, before the scene
		// changes.
		Player.Command("click START GAME");
		Assert.Equal(960, Screen.width);
		Assert.Equal(540, Screen.height);
		Player.Command("frames 14");
		Assert.Null(GameObject.Find("Manager"));
		Player.Command("frames 2");
		Assert.NotNull(GameObject.Find("Manager"));
		// A fresh launcher on the same list: stored index 1 is 1024x768. With STANDARD and FULL
		// SCREEN chosen, START GAME is expected to apply that mode and full screen.
		Launch(1, "800x600", "1024x768");
		Player.Command("click STANDARD");
		Player.Command("click FULL SCREEN");
		Player.Command("click START GAME");
		Assert.Equal(1024, Screen.width);
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void QuitSavesTheChoicesForTheNextStart()
	{
		Start("1280x720", "STANDARD", "BLOOM OFF", "LOW PARTICLES");
		// Runs OnApplicationQuit on each component of scene 1, as Main does when input ends. The
		// choices are expected to reach playerprefs.txt by this point.
		Player.Call("OnApplicationQuit");
		// Custom, bloom and particles go back to true here, so the false values asserted below can
		// only come from the file the launcher's Awake reads.
		Restart();
		Player.LoadLauncher("1280x720");
		Assert.False(UnityLoadingScreen.custom);
		Assert.False(UnityLoadingScreen.bloom);
		Assert.False(UnityLoadingScreen.particles);
		Assert.Equal(0, UnityLoadingScreen.res_index);
	}
}

public class GameSceneTests : Run
{
	[Fact]
	public void StartUpSizesTheCameraSetsBloomAndQueuesLayers()
	{
		UnityCamera camera = Start("1280x720").camera_script;
		// The expected sizes, 360 here and 400 below, are half of 720 and 800, the heights of the
		// modes given.
		Assert.Equal(360, camera.the_camera.orthographicSize);
		Assert.True(camera.bloom_script.enabled);
		camera.UpdateBloom(3);
		// The third argument is a count of decimal places, so these floats need only agree to
		// four.
		Assert.Equal(2.45f, camera.bloom_script.bloomIntensity, 4);
		Assert.Equal(0.02f, camera.bloom_script.bloomThreshhold, 4);
		UnityManager manager = Start("1280x800", "STANDARD", "BLOOM OFF");
		Assert.Equal(400, manager.camera_script.the_camera.orthographicSize);
		Assert.False(manager.camera_script.bloom_script.enabled);
		for(int i=0; i<manager.render_layer_script.Length; ++i){
			Assert.Equal(i, manager.render_layer_script[i].material.renderQueue);
		}
	}

	[Fact]
	public void MinusTogglesEffectsAndEqualsPausesMusic()
	{
		UnityAudioLayer audio = Start("1280x720").audio_layer_script;
		AudioSource music = (AudioSource)audio.gameObject.GetComponent(typeof(AudioSource));
		Player.Command("key Minus");
		Assert.Equal(0, audio.volume_fx);
		Player.Command("key Minus");
		Assert.Equal(1, audio.volume_fx);
		Player.Command("key Equals");
		// AudioSource.Advance moves time on only while isPlaying, so a paused source keeps this
		// value through the five frames.
		float paused_at = music.time;
		Player.Command("frames 5");
		Assert.False(music.isPlaying);
		Assert.Equal(paused_at, music.time);
		Player.Command("key Equals");
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void EndDrawingPicksABucketAndDrawFinalResetsOnlyOnAChange()
	{
		UnityRenderLayer layer = Start("1280x720").render_layer_script[1];
		// A vertex past the 300 quads drawn but inside the bucket of 320; EndDrawing is expected
		// to zero it.
		layer.MXvertices[310*4] = new Vector3(5, 5, 0);
		layer.EndDrawing(300);
		Assert.Equal(320, layer.numTotalQuads);
		Assert.Equal(0, layer.MXvertices[310*4].x);
		layer.DrawFinal();
		// Six indices per quad, two triangles each.
		Assert.Equal(320*6, layer.mesh.triangles.Length);
		// Emptying triangles by hand shows whether DrawFinal writes them again. 310 quads fall in
		// the same 320 bucket as 300, so the array is expected to stay empty.
		layer.mesh.triangles = new int[0];
		layer.EndDrawing(310);
		layer.DrawFinal();
		Assert.Empty(layer.mesh.triangles);
		layer.EndDrawing(5000);
		Assert.Equal(2752, layer.numTotalQuads);
	}

	[Fact]
	public void EffectsScaleTheirVolumeAndPitchedOnesLastLengthOverPitch()
	{
		UnityAudioLayer audio = Start("1280x720").audio_layer_script;
		audio.volume_fx = 0.5f;
		// The expected volume is the effect's 0.55 times volume_fx; PlayCueVolume multiplies in
		// its 0.5 as well.
		Assert.Contains("effect 30 volume "+(0.55f*0.5f), Printed(() => audio.PlayCue(30)));
		Assert.Contains("effect 30 volume "+(0.55f*0.5f*0.5f), Printed(() => audio.PlayCueVolume(30, new Vector2(0, 0), 0.5f)));
		Assert.Empty(Printed(() => audio.PlayCue(37)));
		audio.PlayCuePitchedVolume(30, -0.5f, 0.5f);
		AudioSource pitched = (AudioSource)GameObject.Find("Pitched Sound effect").GetComponent(typeof(AudioSource));
		Assert.Equal(0.55f*0.5f*0.5f, pitched.volume);
		// Effect clips are 1 s long in LoadGame. The pitched object must outlive 100 frames (about
		// 1.67 s) and be gone within 130 more frames' worth (about 2.17 s in all).
		Player.Command("frames 100");
		Assert.NotNull(GameObject.Find("Pitched Sound effect"));
		Player.Command("frames 30");
		Assert.Null(GameObject.Find("Pitched Sound effect"));
	}

	[Fact]
	public void MusicRotatesOnWrapsAndFiltersAsSummarised()
	{
		UnityAudioLayer audio = Start("1280x720").audio_layer_script;
		AudioSource music = (AudioSource)audio.gameObject.GetComponent(typeof(AudioSource));
		AudioLowPassFilter filter = (AudioLowPassFilter)audio.gameObject.GetComponent(typeof(AudioLowPassFilter));
		// RGame.Initialize already started track 0, and asking for it again is expected to print
		// no sound line.
		Assert.Empty(Printed(() => audio.PlayMusic(0)));
		int[] tracks = { 0, 0, 2, 1, 1, 2, 5, 5 };
		// Music clips last 60 s, so starting at 59.5 s each track ends within the 60 frames (one
		// second). Each pair is the track started and the track expected afterwards: 0 stays 0, 2
		// goes to 1, 1 goes to 2, 5 stays 5.
		for(int i=0; i<tracks.Length; i+=2){
			audio.PlayMusic(tracks[i]);
			music.time = 59.5f;
			Player.Command("frames 60");
			Assert.Equal(tracks[i+1], audio.current_track);
		}
		audio.music_enabled = false;
		audio.PlayMusic(1);
		Assert.False(music.isPlaying);
		audio.RewindMusic(1);
		Assert.Equal(0.45f, audio.ff_soften);
		audio.CustomPitch(1);
		Assert.Equal(1, music.pitch);
		Assert.Equal(0.5f, audio.ff_soften, 4);
		audio.AdjustMusicFilter(5);
		Assert.Equal(0.05f, audio.current_filter);
		// The same step repeated twenty times more, so the asserts check where repeated steps
		// settle.
		for(int i=0; i<20; ++i){
			audio.AdjustMusicFilter(5);
		}
		Assert.Equal(400, filter.cutoffFrequency, 1);
		Assert.Equal(0.55f, music.pitch, 4);
		audio.AdjustMusicFilter(0);
		Assert.Equal(0.875f, audio.current_filter, 4);
		audio.CustomFilter(1);
		Assert.Equal(6250, filter.cutoffFrequency, 1);
	}
}

public class LeaderboardTests : Run
{
	[Fact]
	public void ListFillsFullShortAndEmptyPagesOnlyWhileOpen()
	{
		UnityManager manager = Start("1280x720");
		RGame game = Game(manager);
		for(int i=1; i<=25; ++i){
			manager.LeaderboardSend("P"+i, 0, i*10, "x"+i);
		}
		// The scoreboard is still closed (sb_state 0), and row 0 is expected to keep Initialize's
		// empty name.
		manager.LeaderboardRetrive(0, 0, 0);
		Assert.Equal(string.Empty, game.sb_names[0]);
		game.sb_state = 1;
		manager.LeaderboardRetrive(0, 0, 0);
		// 25 scores at 10 a page give pages 0 to 2, so sb_last_page is 2.
		Assert.Equal(("P25", 250L, "x25", 2), (game.sb_names[0], game.sb_scores[0], game.sb_extras[0], game.sb_last_page));
		// sb_page is set by hand, as ShowPage would do before calling LeaderboardRetrive.
		game.sb_page = 2;
		manager.LeaderboardRetrive(0, 0, 2);
		// Page 2 holds P5 down to P1 in rows 0–4; rows 5–9 are expected back at Initialize's empty
		// name and "0".
		Assert.Equal(("P5", "", "0", 2), (game.sb_names[0], game.sb_names[5], game.sb_extras[5], game.sb_last_page));
		game.sb_page = 3;
		manager.LeaderboardRetrive(0, 0, 3);
		Assert.Equal((string.Empty, 2, 2), (game.sb_names[0], game.sb_page, game.sb_last_page));
	}

	[Fact]
	public void SendSavesPositiveScoresAndAFailedListChangesNothing()
	{
		UnityManager manager = Start("1280x720");
		RGame game = Game(manager);
		// A score of 0 is expected not to be stored, so BOB alone fills the list.
		manager.LeaderboardSend("ANN", 2, 0, "7");
		manager.LeaderboardSend("BOB", 2, 120, "7");
		game.sb_state = 1;
		manager.LeaderboardRetrive(2, 1, 0);
		Assert.Equal(("BOB", "7", string.Empty), (game.sb_names[0], game.sb_extras[0], game.sb_names[1]));
		// "lots" fails long.Parse in Playtomic's Answer, which catches the exception and answers
		// Success false with ErrorCode 2. The rows must still show BOB.
		File.AppendAllText("playtomic_scores.txt", "DIVISION\tBROKEN\tlots\n");
		manager.LeaderboardRetrive(2, 1, 0);
		Assert.Equal(("BOB", "RETRIEVING SCORES..."), (game.sb_names[0], game.sb_status));
	}
}

public class ScoreboardTests : Run
{
	[Fact]
	public void KeysOpenStepAndSwapTheScoreboard()
	{
		UnityManager manager = Start("1280x720");
		RGame game = Game(manager);
		for(int i=1; i<=15; ++i){
			manager.LeaderboardSend("P"+i, 0, i, "0");
		}
		manager.LeaderboardSend("NEW", 5, 5, "0");
		File.AppendAllText("playtomic_scores.txt", "FOCUS\tOLD\t9\t2020-01-01T00:00:00\n");
		Player.Command("key Tab");
		Assert.Equal(("P15", 0, 1), (game.sb_names[0], game.sb_page, game.sb_last_page));
		// Page 0 has no page before it, so StepPage plays FX_DENY, effect 29.
		Assert.Contains("effect 29", Printed(() => Player.Command("key LeftArrow")));
		Player.Command("key RightArrow");
		// The second press is denied, because page 1 is sb_last_page.
		Player.Command("key RightArrow");
		Assert.Equal(("P5", 1), (game.sb_names[0], game.sb_page));
		// UpArrow adds lb_names.Length-1, which wraps board 0 round to the last board. There, the
		// appended old line is expected on the unfiltered list.
		Player.Command("key UpArrow");
		Assert.Equal(("OLD", 0), (game.sb_names[0], game.sb_page));
		// The rows fit filter 1 keeping only scores saved in the last seven days: OLD drops out
		// and NEW, sent to board 5, shows.
		Player.Command("key F");
		Assert.Equal("NEW", game.sb_names[0]);
		// DownArrow wraps from the last board to 0, where the freshly saved P15 passes the same
		// filter.
		Player.Command("key DownArrow");
		Assert.Equal("P15", game.sb_names[0]);
		Player.Command("key Tab");
		Assert.Equal(0, game.sb_state);
	}

	[Fact]
	public void DrawWritesOneQuadPerCharacterWhileOpen()
	{
		UnityManager manager = Start("1280x720");
		UnityRenderLayer layer = manager.render_layer_script[0];
		Assert.Equal(0, layer.quadIndex);
		Player.Command("key Tab");
		int quads = layer.quadIndex;
		// DrawText puts corner 0 at -y and corner 3 at -y-GLYPH_SIZE, so the top of a glyph has
		// the larger vertex y.
		Assert.True(layer.MXvertices[0].y > layer.MXvertices[3].y);
		// Row 0 had an empty name, and ABC adds three non-space characters, so three quads more.
		Game(manager).sb_names[0] = "ABC";
		Player.Command("frames 1");
		Assert.Equal(quads+3, layer.quadIndex);
		// Closed, Draw hands 0 to layer 0's EndDrawing.
		Player.Command("key Tab");
		Assert.Equal(0, layer.quadIndex);
	}
}
