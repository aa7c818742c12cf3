using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using BrariRa.Matchmaking;
using BrariRa.VirtualGamepad;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace BrariRa.Go.Tests
{
    /// <summary>
    /// The one game of the test run (MonoGame runs one game a process), started once on a thread of its own
    /// with two virtual pads, and the calls the tests drive it with.
    /// </summary>
    public class GameFixture
    {
        /// <summary>
        /// Each collection using GameFixture builds its own instance, but all of them share one
        /// game. The lock lets only the first one start it.
        /// </summary>
        private static readonly object Sync = new object();
        private static TestGame game;
        private static Thread thread;
        private static Exception crash;

        [DllImport("libc", CharSet = CharSet.Ansi)]
        private static extern int setenv(string name, string value, int overwrite);

        public GameFixture()
        {
            lock (Sync)
            {
                // A later fixture reuses the running game, since a process runs only one game.
                if (game != null)
                {
                    return;
                }

                // OpenAL reads its environment natively; there is no sound card.
                setenv("ALSOFT_DRIVERS", "null", 1);
                VirtualPads.Attach(2);

                // Run blocks until the game exits, so the constructor waits for creation, not for
                // the loop.
                ManualResetEventSlim created = new ManualResetEventSlim();
                thread = new Thread(() =>
                {
                    try
                    {
                        game = new TestGame();
                        created.Set();
                        game.Run();
                    }
                    catch (Exception e)
                    {
                        crash = e;
                        // Set here too, so a failing constructor or loop cannot leave created.Wait
                        // blocked forever.
                        created.Set();
                    }
                });
                thread.Start();
                created.Wait();
                // Start-up gets 60 seconds, against the default of 20.
                Until(g => g.State is MainMenuState, 60);
            }
        }

        /// <summary>
        /// Whether the game loop has ended.
        /// </summary>
        public bool Ended
        {
            get { return !thread.IsAlive; }
        }

        /// <summary>
        /// Runs a call on the game's thread after its next update and returns its result.
        /// </summary>
        public T Run<T>(Func<TestGame, T> call)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            game.Calls.Enqueue(() =>
            {
                try
                {
                    result = call(game);
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            // Polls every 100 ms so that a dead game thread raises an error instead of a wait with
            // no end. The inner exception is the crash, if there was one.
            while (!done.Wait(100))
            {
                if (!thread.IsAlive)
                {
                    throw new InvalidOperationException("The game has stopped.", crash);
                }
            }
            if (error != null)
            {
                // Rethrows the game thread's exception with its original stack trace.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Run(Action<TestGame> call)
        {
            Run(g =>
            {
                call(g);
                return true;
            });
        }

        /// <summary>
        /// Lets the game run the given number of updates.
        /// </summary>
        public void Frames(int count)
        {
            // Counts from the frame the call ran on: frame 120 and count 4 wait until Frame
            // reaches 124.
            long end = Run(g => g.Frame) + count;
            Until(g => g.Frame >= end);
        }

        /// <summary>
        /// Lets the game run until the condition holds.
        /// </summary>
        public void Until(Func<TestGame, bool> condition, double seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                // Checked only after a false result, and each check waits for an update, so the
                // timeout can be overrun by one update.
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException("The condition did not come true; the game is in " + Run(g => g.State.GetType().Name));
                }
            }
        }

        public T State<T>() where T : class
        {
            return Run(g => g.State as T);
        }

        /// <summary>
        /// Presses and releases a button of a virtual pad.
        /// </summary>
        public void Press(int pad, PadButton button)
        {
            // The press and the scheduled release both happen on the game's thread, between
            // updates.
            Run(g =>
            {
                VirtualPads.Press(pad, button);
                g.Later(2, () => VirtualPads.Release(pad, button));
            });
            Frames(4);
        }

        /// <summary>
        /// Presses a direction and waits out the cool-down after which menus and cursors move again.
        /// </summary>
        public void Move(int pad, PadButton direction, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Press(pad, direction);
                Frames(8);
            }
        }

        /// <summary>
        /// Moves down the given number of items and presses A.
        /// </summary>
        public void Select(int pad, int index)
        {
            // An index of 0 presses A without moving.
            Move(pad, PadButton.DPadDown, index);
            Press(pad, PadButton.A);
        }

        /// <summary>
        /// Back to a fresh main menu, nobody signed in, no sessions, and trial mode as asked.
        /// </summary>
        public void Reset(bool trial = true)
        {
            // Everything is torn down in one call on the game's thread, so no update sees a
            // half-reset state.
            Run(g =>
            {
                Matchmaker.Instance.Dispose();
                GoNetwork.Instance.Dispose();
                NetworkSession.ResetAll();
                SignedInGamer.SignOutAll();
                Guide.SimulateTrialMode = trial;
                GameState.DefaultState = new MainMenuState();
                g.State = GameState.DefaultState;
            });
            // Lets the new main menu run its first updates before the test goes on.
            Frames(2);
        }

        /// <summary>
        /// Reads a private field of the game's own objects.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            // Only fields declared on the runtime type itself are found, not private fields of
            // base classes. An unknown name throws NullReferenceException, and a wrong T throws
            // InvalidCastException.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }

    /// <summary>
    /// Tests in this collection share one GameFixture and run one at a time.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
