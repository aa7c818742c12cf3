// Stand-in for an Xbox 360 controller: drives virtual pads 1 and 2 from the keyboard.
//
// Keys are physical positions (SDL scancodes), named as on a US keyboard; no modifiers.
// The game itself also reads Up/Down/Left/Right, Space, Enter and Escape: only pad 1's
// d-pad shares keys with those (the arrows), which the game treats as the d-pad anyway.
//
//   Input                       Pad 1 (PlayerIndex.One)   Pad 2 (PlayerIndex.Two)
//   A                           Z                         N
//   B                           X                         M
//   X                           A                         H
//   Y                           S                         Y
//   Back                        C                         , (comma)
//   Start                       V                         . (period)
//   LeftShoulder                Q                         U
//   RightShoulder               W                         O
//   LeftTrigger                 1                         8
//   RightTrigger                2                         9
//   D-pad up                    Up arrow                  I
//   D-pad down                  Down arrow                K
//   D-pad left                  Left arrow                J
//   D-pad right                 Right arrow               L
//   Right stick up (camera)     R                         [ (left bracket)
//   Right stick down            F                         / (slash)
//   Right stick left            D                         ; (semicolon)
//   Right stick right           G                         ' (apostrophe)
//
// Keys act while held; key repeats are ignored. The left stick has no keys: the game only
// reads it next to the d-pad. Pads 3 and 4 are driven from code only.

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BrariRa.VirtualGamepad
{
    /// <summary>Keyboard-to-pad mapping, installed as an SDL event watch.</summary>
    internal static class KeyboardMap
    {
        private const uint KeyDown = 0x300;
        private const uint KeyUp = 0x301;

        private enum Target
        {
            Button,
            StickUp,
            StickDown,
            StickLeft,
            StickRight,
            LeftTrigger,
            RightTrigger,
        }

        private readonly struct Binding
        {
            public readonly int Pad1Key;
            public readonly int Pad2Key;
            public readonly Target Target;
            public readonly PadButton Button;

            public Binding(int pad1Key, int pad2Key, Target target, PadButton button = PadButton.A)
            {
                Pad1Key = pad1Key;
                Pad2Key = pad2Key;
                Target = target;
                Button = button;
            }
        }

        // SDL_Scancode values for pad 1, then pad 2.
        private static readonly Binding[] Bindings =
        {
            new Binding(29, 17, Target.Button, PadButton.A),             // Z, N
            new Binding(27, 16, Target.Button, PadButton.B),             // X, M
            new Binding(4, 11, Target.Button, PadButton.X),              // A, H
            new Binding(22, 28, Target.Button, PadButton.Y),             // S, Y
            new Binding(6, 54, Target.Button, PadButton.Back),           // C, ,
            new Binding(25, 55, Target.Button, PadButton.Start),         // V, .
            new Binding(20, 24, Target.Button, PadButton.LeftShoulder),  // Q, U
            new Binding(26, 18, Target.Button, PadButton.RightShoulder), // W, O
            new Binding(30, 37, Target.LeftTrigger),                     // 1, 8
            new Binding(31, 38, Target.RightTrigger),                    // 2, 9
            new Binding(82, 12, Target.Button, PadButton.DPadUp),        // Up, I
            new Binding(81, 14, Target.Button, PadButton.DPadDown),      // Down, K
            new Binding(80, 13, Target.Button, PadButton.DPadLeft),      // Left, J
            new Binding(79, 15, Target.Button, PadButton.DPadRight),     // Right, L
            new Binding(21, 47, Target.StickUp),                         // R, [
            new Binding(9, 56, Target.StickDown),                        // F, /
            new Binding(7, 51, Target.StickLeft),                        // D, ;
            new Binding(10, 52, Target.StickRight),                      // G, '
        };

        // Held right-stick direction keys per pad: up, down, left, right.
        private static readonly bool[,] StickKeys = new bool[2, 4];
        private static bool installed;

        /// <summary>Adds the SDL event watch once.</summary>
        public static unsafe void Install()
        {
            if (installed)
            {
                return;
            }

            Sdl.AddEventWatch((IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)&OnEvent, IntPtr.Zero);
            installed = true;
        }

        /// <summary>Runs on the thread pumping SDL events (the game loop). Only stores state:
        /// SDL reads it in the joystick update that follows in the same pump.</summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int OnEvent(IntPtr userData, IntPtr sdlEvent)
        {
            uint type = (uint)Marshal.ReadInt32(sdlEvent, 0);
            if ((type != KeyDown && type != KeyUp) || Marshal.ReadByte(sdlEvent, 13) != 0)
            {
                return 1; // Not a key, or a key repeat.
            }

            bool down = type == KeyDown;
            int scancode = Marshal.ReadInt32(sdlEvent, 16);
            foreach (Binding binding in Bindings)
            {
                if (binding.Pad1Key == scancode)
                {
                    Apply(binding, 0, down);
                }

                if (binding.Pad2Key == scancode)
                {
                    Apply(binding, 1, down);
                }
            }

            return 1;
        }

        private static void Apply(Binding binding, int pad, bool down)
        {
            switch (binding.Target)
            {
                case Target.Button:
                    VirtualPads.StoreButton(pad, (int)binding.Button, down);
                    break;
                case Target.LeftTrigger:
                case Target.RightTrigger:
                    VirtualPads.StoreTrigger(pad, binding.Target == Target.RightTrigger, down);
                    break;
                default:
                    lock (StickKeys)
                    {
                        StickKeys[pad, binding.Target - Target.StickUp] = down;
                        float x = (StickKeys[pad, 3] ? 1f : 0f) - (StickKeys[pad, 2] ? 1f : 0f);
                        float y = (StickKeys[pad, 0] ? 1f : 0f) - (StickKeys[pad, 1] ? 1f : 0f);
                        VirtualPads.StoreRightStick(pad, x, y);
                    }

                    break;
            }
        }
    }
}
