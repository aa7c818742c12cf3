/*
 * Offers one gamepad a menu of nine skill levels, the first nine Defines.FineSkillLevel entries.
 * Picking one ends this menu and moves on to a MatchmakingLobbyState given the chooser and the
 * chosen index. Cancelling ends the state with no successor.
 */
namespace BrariRa.Go
{
    class XblSelectionState:MenuState
    {
        static readonly string[] choiceStrings = new string[] { 
                                        Defines.FineSkillLevel[0],
                                        Defines.FineSkillLevel[1],
                                        Defines.FineSkillLevel[2],
                                        Defines.FineSkillLevel[3],
                                        Defines.FineSkillLevel[4],
                                        Defines.FineSkillLevel[5],
                                        Defines.FineSkillLevel[6],
                                        Defines.FineSkillLevel[7],
                                        Defines.FineSkillLevel[8],
                                        };
                                                          

        public XblSelectionState(Gamepad chooser)
            : base(choiceStrings, "Select Your Skill Level",
                  new Gamepad[]{chooser})
        { }
        protected override void OnSelect(Gamepad chooser, int choice)
        {
            // The skill level is passed on as the menu index, not as its label text.
            this.EndState(new MatchmakingLobbyState(chooser, choice));
        }
        protected override void OnCancel()
        {
            this.EndState();
        }
    }

}
