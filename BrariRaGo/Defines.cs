/*
 * Shared constants: a grey menu tint and the label tables for skill levels and problem types.
 */
using System;
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    public static class Defines
    {
        public static readonly Color MenuBackgroundColorModulation =
            new Color(100, 100, 100);
        /// <summary>
        /// Nine skill bands in order of rising strength, from 30 kyu up to 6 dan.
        /// </summary>
        public static readonly string[] FineSkillLevel = {"Newbie 30k - 26k",
                                                            "Beginner 25k - 21k",
                                                            "Novice 20k - 16k",
                                                            "Amateur 15k - 11k",
                                                            "Apprentice 10k - 6k",
                                                            "Journeyman 5k - 1k",
                                                            "Expert 1d - 2d",
                                                            "Master 3d - 4d",
                                                            "Grand Master 5d - 6d"};
        /// <summary>
        /// ProblemLibraryReader stores problem types as byte indexes into this array, and
        /// ProblemLibrary.GetProblems treats index 0, "Random", as matching every type.
        /// </summary>
        public static readonly string[] ProblemType = { "Random", "Life and Death", "Joseki" , "Opening", "Capturing Race", "Tesuji"};
    }
}
