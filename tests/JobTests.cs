/*
 * Checks the running program's jobs end to end. Each test starts a Play and drives it with typed
 * keys, gamepad buttons, or a Scripted input put into PlayerFactory.UserInput. It then checks game
 * state read through Play.Do, colours found in parts of the screen, the media player, or the
 * settings and log files. Tests that change command keys or buttons restore the defaults and
 * delete settings.xml in finally blocks, so later tests start from the same bindings. The settings
 * test instead starts the built program as its own process and reads what it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Dunjax;
using Dunjax.Entities;
using Dunjax.Entities.Beings.Player;
using Dunjax.Entities.Beings.Player.Concrete.Ammo;
using Dunjax.Images;
using Dunjax.Images.Concrete;
using Dunjax.Map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace DunjaxXNA.Tests
{
	/// <summary>
	/// One test for each job of the program, run as a user runs it: under Xvfb, with keys typed
	/// into its window.
	/// </summary>
	public class JobTests
	{
		// the placeholder art's colours
		private static readonly Color player = new Color(0, 200, 0), jump = new Color(120, 255, 120), swing = new Color(0, 100, 0),
			key = new Color(255, 200, 0), exit = new Color(200, 0, 0), trigger = new Color(128, 64, 0),
			armor = new Color(0, 120, 255), pulse = new Color(0, 255, 255), grapeshot = new Color(160, 0, 255);
		/// <summary>
		/// The map region is the top 560 rows and the strip the bottom 30, leaving rows 560 to 569
		/// in neither, so a colour found in one region is never counted in the other.
		/// </summary>
		private static readonly Rectangle screen = new Rectangle(0, 0, 800, 600), map = new Rectangle(0, 0, 800, 560), strip = new Rectangle(0, 570, 800, 30);

		/// <summary>Gives the game the commands that a function chooses.</summary>
		private class Scripted : IUserInput
		{
			private readonly Func<Command, bool> signaled;
			public Scripted(Func<Command, bool> signaled) { this.signaled = signaled; }
			/// <summary>
			/// The function is asked once for each command query, so one that throws makes
			/// Player.Act throw on its first query, MoveRight, before the player moves.
			/// </summary>
			public bool IsSignaled(Command command) { return this.signaled(command); }
		}

		/// <summary>
		/// Reads the player of whichever map is current, so after the exit is reached this gives
		/// the second level's new player.
		/// </summary>
		private static IPlayer Player(Play play)
		{
			return play.Do(() => play.Action.DunjaxGame.Map.Player);
		}

		private static int Ammo(Play play)
		{
			return play.Do(() => play.Action.DunjaxGame.Map.Player.AmmoInUse.Amount);
		}

		[Fact]
		public void StartOpensTheMapAndStatsAndPlaysTheFirstSong()
		{
			using var play = new Play();
			Assert.Equal(new Point(800, 600), play.Do(() => play.Game.Window.ClientBounds.Size));
			Assert.True(play.Shows(player, map) && play.Shows(key, map) && play.Shows(exit, map));
			Assert.True(play.Shows(armor, strip) && play.Shows(key, strip) && play.Shows(pulse, strip));
			Assert.True(play.Do(() => MediaPlayer.State == MediaState.Playing && MediaPlayer.IsRepeating
				&& MediaPlayer.Queue.ActiveSong.Name == "dunjax1"));
		}

		[Fact]
		public void KeysAndButtonsReachTheGameOneTurnAFrame()
		{
			using var play = new Play();
			// The first level's player is held directly, since only its X changes while its map
			// stays the same.
			var walker = (Entity) Player(play);
			Play.Run("xdotool", "keydown Right");
			play.Frames(4);
			// X and the update count are read in one call so that they match each other. Each turn
			// with Right held moves 2 pixels, so for example 10 turns give x1 - x0 = 20.
			var (x0, turn0) = play.Do(() => (walker.X, play.Updates));
			play.Frames(10);
			var (x1, turn1) = play.Do(() => (walker.X, play.Updates));
			Play.Run("xdotool", "keyup Right");
			Assert.Equal(2 * (turn1 - turn0), x1 - x0);

			// With the default keys, x fires, c jumps, d swings and space switches guns. Pulse
			// ammo starts at 20, so one shot leaves 19.
			play.Keys("x");
			Assert.Equal(19, Ammo(play));
			play.Keys("c");
			Assert.True(play.Shows(jump, map));
			play.Keys("d");
			Assert.True(play.Shows(swing, map));
			play.Keys("space");
			Assert.IsType<Grapeshot>(Player(play).AmmoInUse);
			// Grapeshot starts at 10, so one press of the fire button leaves 9.
			play.Button(GamePad.FireButton);
			Assert.Equal(9, Ammo(play));
		}

		[Fact]
		public void StatsStripShowsArmorKeysAndTheAmmoInUse()
		{
			using var play = new Play();
			// The keys and ammo numbers are checked by comparing their pixels before and after a
			// change, not by matching a colour.
			var keysText = new Rectangle(217, 570, 40, 30);
			var ammoText = new Rectangle(417, 570, 40, 30);
			Color[] keys = play.Pixels(keysText), ammo = play.Pixels(ammoText);
			Assert.True(play.Shows(armor, strip) && play.Shows(Color.White, new Rectangle(17, 570, 40, 30)));
			Assert.True(play.Shows(Color.DimGray, new Rectangle(600, 570, 200, 30)));

			play.Keys("x");
			Assert.NotEqual(ammo, play.Pixels(ammoText));
			Play.Run("xdotool", "keydown Right");
			// Holding Right walks the player from x 0 onto the key at x 100. The key is removed
			// when touched, so KeysHeld stops at 1.
			play.Until(() => play.Action.DunjaxGame.Map.Player.KeysHeld == 1);
			Play.Run("xdotool", "keyup Right");
			Assert.NotEqual(keys, play.Pixels(keysText));

			Assert.True(play.Shows(pulse, strip) && !play.Shows(grapeshot, strip));
			play.Keys("space");
			Assert.True(play.Shows(grapeshot, strip) && !play.Shows(pulse, strip));
		}

		[Fact]
		public void EnterPausesTheMusicAndShowsTheCommandsAndSpaceResumes()
		{
			using var play = new Play();
			play.Keys("Return");
			Assert.True(play.Do(() => MediaPlayer.State == MediaState.Paused && !play.Action.Enabled && play.Pause.Visible));
			Assert.True(play.Shows(Color.Gray, screen) && play.Shows(Color.Yellow, screen) && !play.Shows(player, screen));
			play.Keys("space");
			Assert.True(play.Do(() => MediaPlayer.State == MediaState.Playing && play.Action.Enabled && !play.Pause.Visible));
		}

		/// <summary>The top of the yellow choice.</summary>
		private static int Choice(Play play)
		{
			// Finds the first yellow pixel in row order; dividing its index by the width of 800
			// gives its row, for example index 96050 gives row 120. With no yellow, IndexOf gives
			// -1, and the row comes out as 0.
			return Array.IndexOf(play.Pixels(screen), Color.Yellow) / 800;
		}

		[Fact]
		public void UpAndDownMoveTheChoiceWrappingAndDashesDoNothing()
		{
			using var play = new Play();
			play.Keys("Return");
			int dashes = Choice(play);
			// Up from the dashes wraps to the keys choice, which lies lower on screen. Down from
			// keys wraps back to the dashes, and a second Down lands on a choice between the two.
			play.Keys("Up");
			int keys = Choice(play);
			play.Keys("Down");
			Assert.Equal(dashes, Choice(play));
			play.Keys("Down");
			Assert.InRange(Choice(play), dashes + 1, keys - 1);
			play.Keys("Up");
			play.Keys("Return");
			// Return on the dashes leaves the choice where it was.
			Assert.Equal(dashes, Choice(play));
		}

		[Fact]
		public void ChangedCommandButtonsAreSavedAndPlayed()
		{
			using var play = new Play();
			try
			{
				play.Keys("Return");
				play.Keys("Down");
				play.Button(0);
				// These four presses become the jump, fire, swing and switch-guns buttons, in that
				// order.
				foreach (int button in new[] { 4, 5, 6, 7 }) play.Button(button);
				Assert.Equal(new[] { 4, 5, 6, 7 }, new[] { GamePad.JumpButton, GamePad.FireButton, GamePad.SwingButton, GamePad.SwitchGunsButton });
				Assert.Contains("<FireButton>5</FireButton>", File.ReadAllText("settings.xml"));
				play.Keys("space");
				int ammo = Ammo(play);
				play.Button(5);
				Assert.Equal(ammo - 1, Ammo(play));
			}
			finally
			{
				(GamePad.JumpButton, GamePad.FireButton, GamePad.SwingButton, GamePad.SwitchGunsButton) = (2, 3, 0, 1);
				File.Delete("settings.xml");
			}
		}

		[Fact]
		public void ChangedCommandKeysAreSavedAndPlayed()
		{
			using var play = new Play();
			try
			{
				// Opens the pause screen and picks the keys choice. Then a, b, e and f become
				// jump, fire, swing and switch guns.
				foreach (string key in new[] { "Return", "Down", "Down", "Return", "a", "b", "e", "f" }) play.Keys(key);
				Assert.Equal(new[] { Keys.A, Keys.B, Keys.E, Keys.F }, new[] { UserInput.JumpKey, UserInput.FireKey, UserInput.SwingKey, UserInput.SwitchGunsKey });
				Assert.Contains("<FireKey>B</FireKey>", File.ReadAllText("settings.xml"));
				play.Keys("space");
				int ammo = Ammo(play);
				play.Keys("b");
				Assert.Equal(ammo - 1, Ammo(play));
			}
			finally
			{
				(UserInput.JumpKey, UserInput.FireKey, UserInput.SwingKey, UserInput.SwitchGunsKey) = (Keys.C, Keys.X, Keys.D, Keys.Space);
				File.Delete("settings.xml");
			}
		}

		/// <summary>Starts the built program, types the keys into its window, and returns what it printed.</summary>
		private static string Start(params string[] keys)
		{
			var game = Process.Start(new ProcessStartInfo("dotnet", "DunjaxXNA.dll") { RedirectStandardOutput = true });
			try
			{
				// Waits up to 60 seconds for a visible window named exactly DunjaxXNA, then one
				// more second before sending any key.
				Play.Run("timeout", "60 xdotool search --sync --onlyvisible --name ^DunjaxXNA$");
				Thread.Sleep(1000);
				foreach (string key in keys)
				{
					// Each key is held, then released, with 200 ms pauses, so the program sees one
					// separate press for each key.
					Play.Run("xdotool", "keydown " + key);
					Thread.Sleep(200);
					Play.Run("xdotool", "keyup " + key);
					Thread.Sleep(200);
				}
				Thread.Sleep(500);
			}
			finally
			{
				game.Kill();
			}
			return game.StandardOutput.ReadToEnd();
		}

		[Fact]
		public void SettingsFileReplacesTheDefaultsAtStartOrIsReportedMissing()
		{
			try
			{
				File.Delete("settings.xml");
				// With no file, the program prints the message and starts with its defaults.
				Assert.Contains("Could not load settings file.", Start());
				// a truncated file is reported the same way, and the game starts
				File.WriteAllText("settings.xml", "<Settings><JumpKey>Z</Ju");
				Assert.Contains("Could not load settings file.", Start());
				// All four keys are Z here. The buttons 4 to 7 differ from the defaults 2, 3, 0
				// and 1, so finding them in the saved file shows that the loaded values were kept.
				File.WriteAllText("settings.xml", "<Settings><JumpKey>Z</JumpKey><FireKey>Z</FireKey><SwingKey>Z</SwingKey><SwitchGunsKey>Z</SwitchGunsKey>"
					+ "<JumpButton>4</JumpButton><FireButton>5</FireButton><SwingButton>6</SwingButton><SwitchGunsButton>7</SwitchGunsButton></Settings>");
				// changing the keys saves them with the buttons that the game holds
				Assert.DoesNotContain("Could not load", Start("Return", "Down", "Down", "Return", "a", "b", "e", "f"));
				string saved = File.ReadAllText("settings.xml");
				Assert.Contains("<FireKey>B</FireKey>", saved);
				Assert.Contains("<FireButton>5</FireButton>", saved);
			}
			finally
			{
				File.Delete("settings.xml");
			}
		}

		[Fact]
		public void RightCtrlAltLShowsTheLabelsAndSemicolonHidesThem()
		{
			using var play = new Play();
			// No white shows on the map at first, because entity names are drawn in white only
			// while labels are turned on.
			Assert.False(play.Shows(Color.White, map));
			play.Keys("Control_R", "Alt_R", "l");
			Assert.True(play.Shows(Color.White, map));
			play.Keys("Control_R", "Alt_R", "semicolon");
			Assert.False(play.Shows(Color.White, map));
		}

		[Fact]
		public void NextLevelShowsTheNewMap()
		{
			using var play = new Play();
			IMap first = play.Do(() => play.Action.DunjaxGame.Map);
			// Holding only MoveRight walks the player from x 0 to the exit at x 200, where a new
			// map replaces the first.
			play.Do(() => PlayerFactory.UserInput = new Scripted(command => command == Command.MoveRight));
			play.Until(() => play.Action.DunjaxGame.Map != first);
			Assert.True(play.Shows(trigger, map) && !play.Shows(exit, map));
		}

		[Fact]
		public void FinalRoomTriggerChangesTheSongOnce()
		{
			using var play = new Play();
			play.Do(() => PlayerFactory.UserInput = new Scripted(command => command == Command.MoveRight));
			// On the second level, moving right reaches the trigger at x 150.
			play.Until(() => MediaPlayer.Queue.ActiveSong.Name == "dunjax3");
			// while the player stands on the trigger, another song is not changed back
			play.Do(() => PlayerFactory.UserInput = new Scripted(command => false));
			// The player now stands still on the trigger, which fires its event on each turn. Ten
			// frames later the song must still be dunjax1.
			play.Do(() => { MediaPlayer.Play(play.Game.Content.Load<Song>("songs/dunjax1")); return 0; });
			play.Frames(10);
			Assert.Equal("dunjax1", play.Do(() => MediaPlayer.Queue.ActiveSong.Name));
		}

		[Fact]
		public void FailingTurnIsLoggedAndTheGameGoesOn()
		{
			File.Delete("log.txt");
			using var play = new Play();
			// Every query throws, so each of these turns fails before the player moves.
			play.Do(() => PlayerFactory.UserInput = new Scripted(command => throw new InvalidOperationException("turn failed")));
			play.Frames(3);
			play.Do(() => PlayerFactory.UserInput = new Scripted(command => command == Command.Fire));
			play.Frames(3);
			Assert.Contains("turn failed", File.ReadAllText("log.txt"));
			// Fire is held for three turns but counts once, so pulse ammo goes from 20 to 19.
			Assert.Equal(19, Ammo(play));
		}

		[Fact]
		public void ImagesLoadFromTheCompiledContentWithTheTextureSize()
		{
			using var play = new Play();
			IImage image = play.Do(() => ImageFactory.CreateImage("entities/player/player"));
			Assert.IsType<ImageTexture>(((Image) image).SystemImage);
			Assert.Equal((32, 32), (image.Size.Width, image.Size.Height));
			// FileExists takes asset names without an extension, so armorStat is found but
			// armorStat.png is not.
			Assert.True(Image.systemImageCreator.FileExists("armorStat"));
			Assert.False(Image.systemImageCreator.FileExists("armorStat.png"));
		}
	}
}
