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
            public readonly int Scancode;
            public readonly int Pad;
            public readonly Target Target;
            public readonly PadButton Button;

            public Binding(int scancode, int pad, Target target, PadButton button = PadButton.A)
            {
                Scancode = scancode;
                Pad = pad;
                Target = target;
                Button = button;
            }
        }

        // SDL_Scancode values.
        private static readonly Binding[] Bindings =
        {
            new Binding(29, 0, Target.Button, PadButton.A),             // Z
            new Binding(27, 0, Target.Button, PadButton.B),             // X
            new Binding(4, 0, Target.Button, PadButton.X),              // A
            new Binding(22, 0, Target.Button, PadButton.Y),             // S
            new Binding(6, 0, Target.Button, PadButton.Back),           // C
            new Binding(25, 0, Target.Button, PadButton.Start),         // V
            new Binding(20, 0, Target.Button, PadButton.LeftShoulder),  // Q
            new Binding(26, 0, Target.Button, PadButton.RightShoulder), // W
            new Binding(30, 0, Target.LeftTrigger),                     // 1
            new Binding(31, 0, Target.RightTrigger),                    // 2
            new Binding(82, 0, Target.Button, PadButton.DPadUp),        // Up
            new Binding(81, 0, Target.Button, PadButton.DPadDown),      // Down
            new Binding(80, 0, Target.Button, PadButton.DPadLeft),      // Left
            new Binding(79, 0, Target.Button, PadButton.DPadRight),     // Right
            new Binding(21, 0, Target.StickUp),                         // R
            new Binding(9, 0, Target.StickDown),                        // F
            new Binding(7, 0, Target.StickLeft),                        // D
            new Binding(10, 0, Target.StickRight),                      // G

            new Binding(17, 1, Target.Button, PadButton.A),             // N
            new Binding(16, 1, Target.Button, PadButton.B),             // M
            new Binding(11, 1, Target.Button, PadButton.X),             // H
            new Binding(28, 1, Target.Button, PadButton.Y),             // Y
            new Binding(54, 1, Target.Button, PadButton.Back),          // ,
            new Binding(55, 1, Target.Button, PadButton.Start),         // .
            new Binding(24, 1, Target.Button, PadButton.LeftShoulder),  // U
            new Binding(18, 1, Target.Button, PadButton.RightShoulder), // O
            new Binding(37, 1, Target.LeftTrigger),                     // 8
            new Binding(38, 1, Target.RightTrigger),                    // 9
            new Binding(12, 1, Target.Button, PadButton.DPadUp),        // I
            new Binding(14, 1, Target.Button, PadButton.DPadDown),      // K
            new Binding(13, 1, Target.Button, PadButton.DPadLeft),      // J
            new Binding(15, 1, Target.Button, PadButton.DPadRight),     // L
            new Binding(47, 1, Target.StickUp),                         // [
            new Binding(56, 1, Target.StickDown),                       // /
            new Binding(51, 1, Target.StickLeft),                       // ;
            new Binding(52, 1, Target.StickRight),                      // '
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
                if (binding.Scancode == scancode)
                {
                    Apply(binding, down);
                }
            }

            return 1;
        }

        private static void Apply(Binding binding, bool down)
        {
            switch (binding.Target)
            {
                case Target.Button:
                    VirtualPads.StoreButton(binding.Pad, (int)binding.Button, down);
                    break;
                case Target.LeftTrigger:
                case Target.RightTrigger:
                    VirtualPads.StoreTrigger(binding.Pad, binding.Target == Target.RightTrigger, down);
                    break;
                default:
                    lock (StickKeys)
                    {
                        StickKeys[binding.Pad, binding.Target - Target.StickUp] = down;
                        float x = (StickKeys[binding.Pad, 3] ? 1f : 0f) - (StickKeys[binding.Pad, 2] ? 1f : 0f);
                        float y = (StickKeys[binding.Pad, 0] ? 1f : 0f) - (StickKeys[binding.Pad, 1] ? 1f : 0f);
                        VirtualPads.StoreRightStick(binding.Pad, x, y);
                    }

                    break;
            }
        }
    }
}
