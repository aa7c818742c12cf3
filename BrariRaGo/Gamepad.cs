using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace BrariRa
{
    /// <summary>
    /// Singleton-ish class for gamepad input.
    /// </summary>
    public class Gamepad
    {
        /// <summary>
        /// Index counter for the <see cref="Gamepad"/> class
        /// </summary>
        public readonly PlayerIndex PlayerIndex;
        /// <summary>
        /// Integer index for the <see cref="Gamepad"/> class
        /// </summary>
        public readonly int Index;

        // Current state of the gamepad.
        GamePadState currentState;
        // Previous state of the gamepad.
        GamePadState previousState;

        /// <summary>
        /// Singleton instance of the <see cref="PlayerIndex.One"/> <see cref="Gamepad"/> class
        /// </summary>
        public static Gamepad PlayerOne = new Gamepad(0);
        /// <summary>
        /// Singleton instance of the <see cref="PlayerIndex.Two"/> <see cref="Gamepad"/> class
        /// </summary>
        public static Gamepad PlayerTwo = new Gamepad(1);
        /// <summary>
        /// Singleton instance of the <see cref="PlayerIndex.Three"/> <see cref="Gamepad"/> class
        /// </summary>
        public static Gamepad PlayerThree = new Gamepad(2);
        /// <summary>
        /// Singleton instance of the <see cref="PlayerIndex.Four"/> <see cref="Gamepad"/> class
        /// </summary>
        public static Gamepad PlayerFour = new Gamepad(3);
        /// <summary>
        /// Dead zone type described by a <see cref="GamePadDeadZone"/> value, default is <see cref="GamePadDeadZone.IndependentAxes"/>
        /// </summary>
        public GamePadDeadZone GamePadDeadZone = GamePadDeadZone.IndependentAxes;

        /// <summary>
        /// Creates a new instance of the <see cref="Gamepad"/> with the provided index.
        /// </summary>
        /// <param name="index">The index to use for the player.</param>
        private Gamepad(int index)
        {
            this.Index = index;
            this.PlayerIndex = (PlayerIndex)index;
        }
        static Gamepad()
        {
            Update();
        }

        /// <summary>
        /// Gets the state of a physical input device.
        /// </summary>
        /// <remarks>Some gamepad devices may return placeholder values when the device is disconnected.
        /// This is to ensure that they do not lose user settings like vibration which may not be persisted.
        /// Use the IsConnected property of the returned GamePadState to verify if the device is connected.</remarks>
        public GamePadState State
        {
            get { return currentState; }
        }

        /// <summary>
        /// Gets the gamer associated with the gamepad.
        /// </summary>
        public Gamer Gamer
        {
            get { return SignedInGamer.SignedInGamers[PlayerIndex]; }
        }

        /// <summary>
        /// Gets the device capabilities of a physical input device.
        /// </summary>
        public GamePadCapabilities Capabilities
        {
            get { return GamePad.GetCapabilities(PlayerIndex); }
        }

        /// <summary>
        /// Sets the level of vibration of the left and right vibration motors of the gamepad vibration motors.
        /// </summary>
        /// <remarks>Not all the devices support the two motor vibration motors separately.</remarks>
        /// <param name="lowFreqMotor">Level of vibration of the left rumble motor.</param>
        /// <param name="highFreqMotor">Level of vibration of the right rumble motor.</param>
        /// <returns>Success of setting the vibration motor.</returns>
        public bool SetVibration(float lowFreqMotor, float highFreqMotor)
        {
            return GamePad.SetVibration(PlayerIndex, lowFreqMotor, highFreqMotor);
        }

        /// <summary>
        /// Gets a structure indicating whether typical buttons are currently pressed.
        /// </summary>
        public GamePadButtons Buttons
        {
            get { return State.Buttons; }
        }

        /// <summary>
        /// Gets a structure indicating whether directional pad are currently pressed.
        /// </summary>
        public GamePadDPad DPad
        {
            get { return State.DPad; }
        }

        /// <summary>
        /// Gets a value indicating whether the gamepad is connected.
        /// </summary>
        public bool IsConnected
        {
            get { return State.IsConnected; }
        }

        /// <summary>
        /// Gets a value used to identify the gamepad state packet.
        /// </summary>
        public int PacketNumber
        {
            get { return State.PacketNumber; }
        }

        /// <summary>
        /// Gets values indicating the position of the controller analog thumbsticks (sometimes called joysticks).
        /// </summary>
        public GamePadThumbSticks ThumbSticks
        {
            get { return State.ThumbSticks; }
        }

        /// <summary>
        /// Gets values indicating the pressure on the controller left and right analog triggers.
        /// </summary>
        public GamePadTriggers Triggers
        {
            get { return State.Triggers; }
        }

        public bool ButtonClick(Buttons button)
        {
            return State.IsButtonDown(button) && previousState.IsButtonUp(button);
        }

        /// <summary>
        /// Gets the <see cref="Gamepad"/> for the given index.
        /// </summary>
        public static Gamepad GetPlayer(int i)
        {
            return new Gamepad[] { PlayerOne, PlayerTwo, PlayerThree, PlayerFour }[i];
        }

        /// <summary>
        /// Finds the first of the four gamepads on which the given button was clicked.
        /// A button is considered clicked if it is down in the current state and was up in the last state.
        /// </summary>
        /// <returns>The gamepad that clicked the button, or null if none did.</returns>
        public static Gamepad AnyPlayerButtonClick(Buttons button)
        {
            if (PlayerOne.ButtonClick(button))
                return PlayerOne;
            else if (PlayerTwo.ButtonClick(button))
                return PlayerTwo;
            else if (PlayerThree.ButtonClick(button))
                return PlayerThree;
            else if (PlayerFour.ButtonClick(button))
                return PlayerFour;

            return null;
        }

        public static void Update()
        {
            PlayerOne.previousState = PlayerOne.currentState;
            PlayerTwo.previousState = PlayerTwo.currentState;
            PlayerThree.previousState = PlayerThree.currentState;
            PlayerFour.previousState = PlayerFour.currentState;
            PlayerOne.currentState = GamePad.GetState(PlayerIndex.One, PlayerOne.GamePadDeadZone);
            PlayerTwo.currentState = GamePad.GetState(PlayerIndex.Two, PlayerTwo.GamePadDeadZone);
            PlayerThree.currentState = GamePad.GetState(PlayerIndex.Three, PlayerThree.GamePadDeadZone);
            PlayerFour.currentState = GamePad.GetState(PlayerIndex.Four, PlayerFour.GamePadDeadZone);
        }
    }
}
