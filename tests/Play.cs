using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DunjaxXNA.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DunjaxXNA.Tests
{
	/// <summary>
	/// Runs the program's XnaGame as Program.Main does, on the one thread that MonoGame binds to,
	/// and lets a test act on it between frames, type keys into its window with xdotool and read
	/// its back buffer.
	/// </summary>
	internal sealed class Play : IDisposable
	{
		private static readonly BlockingCollection<Action> gameThread = StartGameThread();
		private readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
		private readonly ManualResetEventSlim ended = new ManualResetEventSlim();
		private volatile int updates, frame;
		private volatile Color[] pixels;
		private Exception failure;
		private IntPtr joystick;

		public XnaGame Game { get; private set; }
		public int Updates { get { return this.updates; } }
		public ActionScreen Action { get { return this.Game.Components.OfType<ActionScreen>().Single(); } }
		public PauseScreen Pause { get { return this.Game.Components.OfType<PauseScreen>().Single(); } }

		public Play()
		{
			gameThread.Add(() =>
			{
				try
				{
					using (this.Game = new XnaGame())
					{
						this.Game.Components.Add(new Hook(this));
						this.Game.Run();
					}
					// MonoGame leaves the game's GL context to be deleted in the next game's loop,
					// after SDL has been shut down and started again, which crashes: forget it
					((List<IntPtr>) typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
				}
				catch (Exception ex)
				{
					this.failure = ex;
				}
				this.ended.Set();
			});
			this.Frames(2);
		}

		private static BlockingCollection<Action> StartGameThread()
		{
			var work = new BlockingCollection<Action>();
			new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
			return work;
		}

		/// <summary>Runs the function on the game thread before the next frame's update.</summary>
		public T Do<T>(Func<T> function)
		{
			var task = new Task<T>(function);
			this.actions.Enqueue(() => task.RunSynchronously());
			this.Wait(() => task.IsCompleted);
			return task.GetAwaiter().GetResult();
		}

		/// <summary>Lets frames run until the condition holds.</summary>
		public void Until(Func<bool> condition)
		{
			for (int turn = 0; !this.Do(condition); turn++)
			{
				if (turn > 1000) throw new TimeoutException();
			}
		}

		public void Frames(int count)
		{
			int end = this.frame + count;
			this.Wait(() => this.frame >= end);
		}

		private void Wait(Func<bool> done)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				if (this.ended.IsSet || clock.Elapsed.TotalSeconds > 60) throw new Exception("The game stopped.", this.failure);
				Thread.Sleep(2);
			}
		}

		/// <summary>Holds the keys down together for a few frames, as a user would.</summary>
		public void Keys(params string[] keys)
		{
			Run("xdotool", "keydown " + string.Join(" ", keys));
			this.Frames(4);
			Run("xdotool", "keyup " + string.Join(" ", keys.Reverse()));
			this.Frames(4);
		}

		public static void Run(string program, string arguments)
		{
			Process.Start(program, arguments).WaitForExit();
		}

		/// <summary>Presses a numbered button of a virtual joystick, SDL's stand-in for a gamepad.</summary>
		public void Button(int button)
		{
			if (this.joystick == IntPtr.Zero)
			{
				int index = this.Do(() => SDL_JoystickAttachVirtual(0, 0, 16, 0));
				this.Frames(2);
				this.joystick = this.Do(() => SDL_JoystickOpen(index));
			}
			this.Do(() => SDL_JoystickSetVirtualButton(this.joystick, button, 1));
			this.Frames(4);
			this.Do(() => SDL_JoystickSetVirtualButton(this.joystick, button, 0));
			this.Frames(4);
		}

		/// <summary>Whether the last drawn frame shows the colour within the area.</summary>
		public bool Shows(Color color, Rectangle area)
		{
			this.pixels = null;
			this.Wait(() => this.pixels != null);
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (this.pixels[y * 800 + x] == color) return true;
			return false;
		}

		/// <summary>The last drawn frame's pixels within the area.</summary>
		public Color[] Pixels(Rectangle area)
		{
			this.Shows(Color.Transparent, Rectangle.Empty);
			return Enumerable.Range(area.Top, area.Height).SelectMany(y => this.pixels.Skip(y * 800 + area.Left).Take(area.Width)).ToArray();
		}

		public void Dispose()
		{
			if (this.joystick != IntPtr.Zero)
			{
				this.Do(() => { SDL_JoystickClose(this.joystick); return SDL_JoystickDetachVirtual(0); });
				this.Frames(2);
			}
			// the song's stream is stopped while its sound device is open
			this.actions.Enqueue(() => { MediaPlayer.Stop(); this.Game.Exit(); });
			this.ended.Wait(TimeSpan.FromSeconds(60));
		}

		/// <summary>Runs the test's actions before each update, and reads the frame once drawn.</summary>
		private class Hook : DrawableGameComponent
		{
			private readonly Play play;

			public Hook(Play play) : base(play.Game)
			{
				this.play = play;
				this.DrawOrder = 1;
			}

			public override void Update(GameTime gameTime)
			{
				while (this.play.actions.TryDequeue(out Action action)) action();
				this.play.updates++;
			}

			/// <summary>Counts the frames, each drawn after the input is read.</summary>
			public override void Draw(GameTime gameTime)
			{
				this.play.frame++;
				if (this.play.pixels != null) return;
				var data = new Color[800 * 600];
				this.GraphicsDevice.GetBackBufferData(data);
				this.play.pixels = data;
			}
		}

		private const string sdl = "libSDL2-2.0.so.0";
		[DllImport(sdl)] private static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
		[DllImport(sdl)] private static extern int SDL_JoystickDetachVirtual(int index);
		[DllImport(sdl)] private static extern IntPtr SDL_JoystickOpen(int index);
		[DllImport(sdl)] private static extern void SDL_JoystickClose(IntPtr joystick);
		[DllImport(sdl)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
	}
}
