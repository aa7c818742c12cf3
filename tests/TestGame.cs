using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BrariRa.Go.Tests
{
    /// <summary>
    /// The game as the program runs it; after each update it runs the calls the tests queued, on the game's thread.
    /// </summary>
    public class TestGame : GoGame
    {
        /// <summary>
        /// Filled from the test thread and drained here on the game's thread.
        /// </summary>
        public readonly ConcurrentQueue<Action> Calls = new ConcurrentQueue<Action>();
        public readonly List<Type> StatesSeen = new List<Type>();
        private readonly List<KeyValuePair<long, Action>> scheduled = new List<KeyValuePair<long, Action>>();

        /// <summary>
        /// Updates run so far.
        /// </summary>
        public long Frame;

        public IGameState State
        {
            get { return currentState; }
            // Sets the state directly, with no transition.
            set { currentState = value; }
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // One entry per change, so several updates in one state add it only once.
            if (StatesSeen.Count == 0 || StatesSeen[StatesSeen.Count - 1] != currentState.GetType())
            {
                StatesSeen.Add(currentState.GetType());
            }

            // Counted before the scheduled actions run, so Later(1) called at Frame 10 gets key 11
            // and runs in the very next update.
            Frame++;
            // FindAll returns a copy, so removing from the list inside the loop is allowed.
            foreach (KeyValuePair<long, Action> due in scheduled.FindAll(s => s.Key <= Frame))
            {
                scheduled.Remove(due);
                due.Value();
            }

            Action call;
            // Runs after base.Update, so queued calls see the state this update left.
            while (Calls.TryDequeue(out call))
            {
                call();
            }
        }

        /// <summary>
        /// Runs an action at the end of the update that comes the given number of updates from now.
        /// </summary>
        public void Later(int updates, Action action)
        {
            scheduled.Add(new KeyValuePair<long, Action>(Frame + updates, action));
        }
    }
}
