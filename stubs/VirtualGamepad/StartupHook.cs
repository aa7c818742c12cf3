// Stand-in for an Xbox 360 controller: .NET startup hook that plugs virtual pads into the
// game without the game referencing this assembly.
//
//   DOTNET_STARTUP_HOOKS=/path/to/VirtualGamepad.dll  loads it before the game's Main.
//   BRARIRA_VIRTUAL_PADS=N                            pads to attach (default 1; 0 = off, above 4 = 4).

using System;
using BrariRa.VirtualGamepad;

/// <summary>Entry point the .NET host calls when DOTNET_STARTUP_HOOKS names this assembly.</summary>
internal class StartupHook
{
    /// <summary>Name of the environment variable holding the number of pads.</summary>
    public const string PadsVariable = "BRARIRA_VIRTUAL_PADS";

    /// <summary>Attaches the pads and maps the keyboard onto them; never stops the game.</summary>
    public static void Initialize()
    {
        string value = Environment.GetEnvironmentVariable(PadsVariable);
        int pads = 1;
        if (!string.IsNullOrWhiteSpace(value) && (!int.TryParse(value, out pads) || pads < 0))
        {
            Console.Error.WriteLine("VirtualGamepad: ignoring " + PadsVariable + "=" + value);
            pads = 1;
        }

        pads = Math.Min(pads, VirtualPads.MaxPads);
        if (pads == 0)
        {
            return;
        }

        try
        {
            VirtualPads.Attach(pads);
            VirtualPads.InstallKeyboard();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("VirtualGamepad: no virtual pads: " + (e.InnerException ?? e).Message);
        }
    }
}
