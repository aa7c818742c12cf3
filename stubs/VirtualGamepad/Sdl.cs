// Stand-in for an Xbox 360 controller: the few SDL2 calls the virtual pads need,
// bound to the very SDL library instance MonoGame DesktopGL loads.

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BrariRa.VirtualGamepad
{
    /// <summary>Minimal SDL2 binding, loaded the way MonoGame 3.8.3 loads SDL.</summary>
    internal static unsafe class Sdl
    {
        public const uint InitJoystick = 0x00000200;
        public const uint InitGameController = 0x00002000;
        public const int JoystickTypeGameController = 1;

        private static readonly IntPtr Library = Load();

        private static readonly delegate* unmanaged[Cdecl]<byte*, byte*, int> SetHintPtr =
            (delegate* unmanaged[Cdecl]<byte*, byte*, int>)Export("SDL_SetHint");
        public static readonly delegate* unmanaged[Cdecl]<uint, int> InitSubSystem =
            (delegate* unmanaged[Cdecl]<uint, int>)Export("SDL_InitSubSystem");
        private static readonly delegate* unmanaged[Cdecl]<IntPtr> GetErrorPtr =
            (delegate* unmanaged[Cdecl]<IntPtr>)Export("SDL_GetError");
        public static readonly delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int> JoystickAttachVirtualEx =
            (delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int>)Export("SDL_JoystickAttachVirtualEx");
        public static readonly delegate* unmanaged[Cdecl]<int, IntPtr> JoystickOpen =
            (delegate* unmanaged[Cdecl]<int, IntPtr>)Export("SDL_JoystickOpen");
        public static readonly delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> JoystickSetVirtualButton =
            (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)Export("SDL_JoystickSetVirtualButton");
        public static readonly delegate* unmanaged[Cdecl]<IntPtr, int, short, int> JoystickSetVirtualAxis =
            (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)Export("SDL_JoystickSetVirtualAxis");
        public static readonly delegate* unmanaged[Cdecl]<void> JoystickUpdate =
            (delegate* unmanaged[Cdecl]<void>)Export("SDL_JoystickUpdate");
        public static readonly delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void> AddEventWatch =
            (delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>)Export("SDL_AddEventWatch");

        /// <summary>SDL_VirtualJoystickDesc, version 1 (SDL 2.24 and later).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VirtualJoystickDesc
        {
            public ushort Version;
            public ushort Type;
            public ushort NAxes;
            public ushort NButtons;
            public ushort NHats;
            public ushort VendorId;
            public ushort ProductId;
            public ushort Padding;
            public uint ButtonMask;
            public uint AxisMask;
            public IntPtr Name;
            public IntPtr UserData;
            public delegate* unmanaged[Cdecl]<IntPtr, void> Update;
            public IntPtr SetPlayerIndex;
            public IntPtr Rumble;
            public IntPtr RumbleTriggers;
            public IntPtr SetLed;
            public IntPtr SendEffect;
        }

        /// <summary>Sets an SDL hint.</summary>
        public static void SetHint(string name, string value)
        {
            IntPtr n = Marshal.StringToCoTaskMemUTF8(name);
            IntPtr v = Marshal.StringToCoTaskMemUTF8(value);
            // SDL_SetHint reports whether the hint was set, but this wrapper returns nothing, so
            // callers cannot tell whether the hint took effect.
            SetHintPtr((byte*)n, (byte*)v);
            Marshal.FreeCoTaskMem(n);
            Marshal.FreeCoTaskMem(v);
        }

        /// <summary>The last SDL error message.</summary>
        public static string GetError()
        {
            return Marshal.PtrToStringUTF8(GetErrorPtr());
        }

        private static IntPtr Export(string name)
        {
            if (!NativeLibrary.TryGetExport(Library, name, out IntPtr address))
            {
                throw new EntryPointNotFoundException("VirtualGamepad: SDL 2.24 or later is needed, " + name + " is missing.");
            }

            return address;
        }

        /// <summary>Same search order as MonoGame's FuncLoader.LoadLibraryExt, so dlopen hands back the same SDL.</summary>
        private static IntPtr Load()
        {
            string name;
            string rid;
            if (OperatingSystem.IsWindows())
            {
                name = "SDL2.dll";
                rid = Environment.Is64BitProcess ? "win-x64" : "win-x86";
            }
            else if (OperatingSystem.IsMacOS())
            {
                name = "libSDL2-2.0.0.dylib";
                rid = "osx";
            }
            else
            {
                name = "libSDL2-2.0.so.0";
                rid = "linux-x64"; // MonoGame hard-codes this RID on Linux, even on arm64.
            }

            string baseDir = Path.GetDirectoryName(AppContext.BaseDirectory) ?? "./";
            string[] candidates =
            {
                OperatingSystem.IsMacOS()
                    ? Path.Combine(baseDir, name)
                    : Path.Combine(baseDir, Environment.Is64BitProcess ? "x64" : "x86", name),
                OperatingSystem.IsMacOS() ? Path.Combine(baseDir, "..", "Frameworks", name) : null,
                Path.Combine(baseDir, "runtimes", rid, "native", name),
                Path.Combine(baseDir, name),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name),
                name,
            };

            foreach (string candidate in candidates)
            {
                if (candidate != null && NativeLibrary.TryLoad(candidate, out IntPtr handle))
                {
                    return handle;
                }
            }

            throw new DllNotFoundException("VirtualGamepad: failed to load " + name);
        }
    }
}
