/*
 * Holds one tutorial lesson, an optional Go problem with optional intro and closing texts, and
 * turns it into a linked chain of up to three screens: intro briefing, interactive problem,
 * closing caption. The builder creates only the parts whose texts or problem are present, wires
 * each screen's forward and back targets to its neighbours, and returns them in play order.
 * Forward from the last screen leads to the menu state unless the caller says a next state exists,
 * in which case that link is left null.
 */
namespace BrariRa.Go
{
    public class Lesson
    {
        public Problem problem;
        public string introTitle;
        public string introBody;
        public string endTitle;
        public string endBody;
        public bool interactive;

        public Lesson()
        {
            this.problem = null;           
            introTitle = introBody = endTitle = endBody = null;
        }

        public Lesson(Problem problem, string introTitle, string introBody, string endTitle, string endBody)
            : this()
        {
            this.problem = problem;
            this.introTitle = introTitle;
            this.introBody = introBody;
            this.endTitle = endTitle;
            this.endBody = endBody;
        }

        const string STANDARD_A_TEXT = "Continue";
        const string VERY_LAST_A_TEXT = "Continue";
        const string LAST_A_TEXT = "Continue";
        const string ALMOST_VERY_LAST_A_TEXT = "Continue";
        const string VERY_FIRST_B_TEXT = "Back";
        const string FIRST_B_TEXT = "Back";
        const string STANDARD_B_TEXT = "Back";

        public IGameState[] getCaptionedAndInteriorLinkedStates (
            bool hasPriorState, bool hasNextState, IGameState menuState, Gamepad controllingPlayer,
            bool firstLesson, bool lastLesson)
        {
            BriefingState briefing = null;
            LessonProblemState problem = null;
            BriefingState capTitle = null;  
  
            // && binds tighter than ||, so a briefing exists if either the title or the body is
            // non-empty; e.g. an empty title with a body of "Welcome" still yields one.
            bool hasBriefing = introTitle != string.Empty && introTitle != null || introBody != string.Empty && introBody != null;
            bool hasProblem = this.problem != null;
            bool hasCapTitle = endTitle != string.Empty && endTitle != null || endBody != string.Empty && endBody != null;

            // No B text at all when nothing precedes this lesson; otherwise first and later
            // lessons both get "Back".
            string bButtonText =
                ! hasPriorState
                ? string.Empty
                :
                    firstLesson
                    ? VERY_FIRST_B_TEXT
                    :  STANDARD_B_TEXT;

            string aButtonText =
                ! hasNextState
                ?  STANDARD_A_TEXT
                :
                    lastLesson
                    ? STANDARD_A_TEXT
                    :  STANDARD_A_TEXT;

            // With a following state this link stays null; otherwise the end of the chain leads
            // back to the menu.
            IGameState nextState = hasNextState ? null : menuState;

            // Briefing
            if( hasBriefing )
            {
                // Its A target is null here because the problem state does not exist yet; it is
                // patched after all three are built.
                briefing 
                    = new BriefingState(
                        introTitle, introBody, 
                        hasProblem || hasCapTitle ? "Continue" : aButtonText, null, 
                        bButtonText, null,
                        "Return to Menu", menuState, controllingPlayer
                    );
            }

            // Caption
            if( hasCapTitle )
            {
                // B goes to the briefing (null if there is none) and is redirected to the problem
                // below when one exists.
                capTitle
                    = new BriefingState(
                        endTitle, endBody,
                        "Continue", nextState,
                        hasBriefing || hasProblem ? "Back" : bButtonText, briefing,
                        "Return to Menu", menuState, controllingPlayer
                    );
            }

            // Problem
            if( hasProblem )
            {
                // Built after the caption so it can point forward to it, and back to the briefing
                // when there is one.
                problem
                    = new LessonProblemState(
                        new FreePlayGoban(this.problem.BoardSize),
                        this.problem, controllingPlayer, menuState,
                        hasCapTitle ? capTitle : nextState,
                        hasBriefing ? briefing : null
                    );

            }

            // Sequentially link paired states.
            if( briefing != null )
                briefing.AState = ! hasProblem ? ( hasCapTitle ? capTitle : nextState ) : problem;

            if( hasProblem )
            {
                if( hasCapTitle )
                    capTitle.BState = problem;
            }

            // Load array with states to return.
            int nStates = ( hasBriefing ? 1 : 0 ) + ( hasProblem ? 1 : 0 ) + ( hasCapTitle ? 1 : 0 );
            // Example: a briefing and a caption with no problem give a two-element array, briefing
            // then caption, with the briefing's A leading straight to the caption.
            int i = 0;
            IGameState[] states = new IGameState[ nStates ];

            if( hasBriefing && briefing != null )
            {
                states[ i ] = briefing;
                ++i;
            }

            if( hasProblem && problem != null )
            {
                states[ i ] = problem;
                ++i;
            }

            if( hasCapTitle && capTitle != null )
            {
                states[ i ] = capTitle;
            }

            return states;
        }
    }
}
