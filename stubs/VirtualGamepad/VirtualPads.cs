// Stand-in for an Xbox 360 controller: up to four virtual SDL game controllers that
// MonoGame's GamePad.GetState(PlayerIndex) sees as connected pads, driven from code.

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BrariRa.VirtualGamepad
{
    /// <summary>Controller buttons; the values are SDL_GameControllerButton, which is also
    /// the virtual joystick button index SDL's automatic mapping uses.</summary>
    public enum PadButton
    {
        A = 0,
        B = 1,
        X = 2,
        Y = 3,
        Back = 4,
        BigButton = 5,
        Start = 6,
        LeftStick = 7,
        RightStick = 8,
        LeftShoulder = 9,
        RightShoulder = 10,
        DPadUp = 11,
        DPadDown = 12,
        DPadLeft = 13,
        DPadRight = 14,
    }

    /// <summary>Virtual pads. Pad numbers are 0-based and follow PlayerIndex
    /// (virtual pads come after any real controller that is plugged in).</summary>
    public static class VirtualPads
    {
        /// <summary>Most pads that can be attached, as on the Xbox 360.</summary>
        public const int MaxPads = 4;

        // Axis order of SDL's automatic mapping for virtual controllers (SDL_GameControllerAxis);
        // axes 0 and 1 are the left stick, which is never driven.
        private const int AxisRightX = 2;
        private const int AxisRightY = 3;
        private const int AxisLeftTrigger = 4;
        private const int AxisRightTrigger = 5;
        private const int AxisCount = 6;
        private const int ButtonCount = 15;

        // Sync guards the pad state and is taken inside SDL callbacks: never call SDL while
        // holding it. InitSync serialises attaching, around SDL calls.
        private static readonly object Sync = new object();
        private static readonly object InitSync = new object();
        private static readonly IntPtr[] Joysticks = new IntPtr[MaxPads];
        private static readonly byte[,] Buttons = new byte[MaxPads, ButtonCount];
        private static readonly short[,] Axes = new short[MaxPads, AxisCount];
        private static int count;
        private static bool initialized;

        /// <summary>Number of attached virtual pads.</summary>
        private static int Count
        {
            get
            {
                lock (Sync)
                {
                    return count;
                }
            }
        }

        /// <summary>Attaches virtual pads until <paramref name="padCount"/> are attached; works before
        /// or after MonoGame initialized SDL.</summary>
        public static void Attach(int padCount)
        {
            if (padCount < 0 || padCount > MaxPads)
            {
                throw new ArgumentOutOfRangeException(nameof(padCount), "0 to " + MaxPads + " pads.");
            }

            lock (InitSync)
            {
                if (padCount > 0)
                {
                    EnsureSdl();
                }

                while (Count < padCount)
                {
                    int pad = Count;
                    lock (Sync)
                    {
                        Reset(pad);
                    }

                    IntPtr joystick;
                    unsafe
                    {
                        // No name: a name containing "Xbox" would make SDL pick its XInput mapping.
                        var desc = new Sdl.VirtualJoystickDesc
                        {
                            Version = 1,
                            Type = Sdl.JoystickTypeGameController,
                            NAxes = AxisCount,
                            NButtons = ButtonCount,
                            UserData = (IntPtr)pad,
                            Update = &OnSdlUpdate,
                        };
                        int device = Sdl.JoystickAttachVirtualEx(&desc);
                        joystick = device < 0 ? IntPtr.Zero : Sdl.JoystickOpen(device);
                    }

                    if (joystick == IntPtr.Zero)
                    {
                        throw new InvalidOperationException("VirtualGamepad: cannot attach a pad: " + Sdl.GetError());
                    }

                    lock (Sync)
                    {
                        Joysticks[pad] = joystick;
                        count++;
                    }
                }
            }
        }

        /// <summary>Presses a button or d-pad direction.</summary>
        public static void Press(int pad, PadButton button)
        {
            SetButton(pad, button, true);
        }

        /// <summary>Releases a button or d-pad direction.</summary>
        public static void Release(int pad, PadButton button)
        {
            SetButton(pad, button, false);
        }

        /// <summary>Sets a button or d-pad direction.</summary>
        private static void SetButton(int pad, PadButton button, bool pressed)
        {
            if ((int)button < 0 || (int)button >= ButtonCount)
            {
                throw new ArgumentOutOfRangeException(nameof(button));
            }

            lock (Sync)
            {
                Check(pad);
                Buttons[pad, (int)button] = pressed ? (byte)1 : (byte)0;
            }

            Flush();
        }

        /// <summary>Maps the keyboard onto pads 1 and 2 (see <see cref="KeyboardMap"/>).</summary>
        public static void InstallKeyboard()
        {
            lock (InitSync)
            {
                EnsureSdl();
                KeyboardMap.Install();
            }
        }

        /// <summary>Sets a button without touching SDL; SDL reads it at its next joystick update.</summary>
        internal static void StoreButton(int pad, int button, bool pressed)
        {
            lock (Sync)
            {
                if (pad < count)
                {
                    Buttons[pad, button] = pressed ? (byte)1 : (byte)0;
                }
            }
        }

        /// <summary>Sets an axis without touching SDL; SDL reads it at its next joystick update.</summary>
        private static void StoreAxis(int pad, int axis, short value)
        {
            lock (Sync)
            {
                if (pad < count)
                {
                    Axes[pad, axis] = value;
                }
            }
        }

        internal static void StoreRightStick(int pad, float x, float y)
        {
            StoreAxis(pad, AxisRightX, StickValue(x));
            StoreAxis(pad, AxisRightY, StickValue(-y));
        }

        internal static void StoreTrigger(int pad, bool right, bool pressed)
        {
            StoreAxis(pad, right ? AxisRightTrigger : AxisLeftTrigger, TriggerValue(pressed ? 1f : 0f));
        }

        private static short StickValue(float value)
        {
            value = Math.Clamp(value, -1f, 1f);
            return (short)Math.Round(value < 0f ? value * 32768f : value * 32767f);
        }

        /// <summary>SDL maps a virtual trigger's full axis range (-32768..32767) onto 0..1.</summary>
        private static short TriggerValue(float value)
        {
            value = Math.Clamp(value, 0f, 1f);
            return (short)Math.Round(-32768f + value * 65535f);
        }

        /// <summary>Called by SDL (joystick lock held) when it polls the virtual pad: copies our state in.</summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void OnSdlUpdate(IntPtr userData)
        {
            int pad = (int)userData;
            lock (Sync)
            {
                IntPtr joystick = Joysticks[pad];
                if (joystick == IntPtr.Zero)
                {
                    return;
                }

                unsafe
                {
                    for (int i = 0; i < ButtonCount; i++)
                    {
                        Sdl.JoystickSetVirtualButton(joystick, i, Buttons[pad, i]);
                    }

                    for (int i = 0; i < AxisCount; i++)
                    {
                        Sdl.JoystickSetVirtualAxis(joystick, i, Axes[pad, i]);
                    }
                }
            }
        }

        /// <summary>Makes SDL read the new state now, so GamePad.GetState sees it at once
        /// rather than after the game's next event pump.</summary>
        private static void Flush()
        {
            unsafe
            {
                Sdl.JoystickUpdate();
            }
        }

        private static void EnsureSdl()
        {
            unsafe
            {
                if (!initialized)
                {
                    // Pads must work without window focus (tests, Xvfb).
                    Sdl.SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");

                    // Ref-counted: MonoGame's own SDL_Init afterwards still works.
                    if (Sdl.InitSubSystem(Sdl.InitJoystick | Sdl.InitGameController) != 0)
                    {
                        throw new InvalidOperationException("VirtualGamepad: SDL_InitSubSystem failed: " + Sdl.GetError());
                    }

                    initialized = true;
                }
            }
        }

        /// <summary>Readies a slot about to be attached. It is still all zero (count only grows
        /// and every write needs pad &lt; count), so only the triggers need their released value.</summary>
        private static void Reset(int pad)
        {
            Axes[pad, AxisLeftTrigger] = short.MinValue;
            Axes[pad, AxisRightTrigger] = short.MinValue;
        }

        private static void Check(int pad)
        {
            if (pad < 0 || pad >= count)
            {
                throw new ArgumentOutOfRangeException(nameof(pad), "Pad " + pad + " is not attached (" + count + " attached).");
            }
        }
    }
}
