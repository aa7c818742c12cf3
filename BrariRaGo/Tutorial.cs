using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    /// <summary>
    /// A tutorial: its intro, its lessons and its end, played as linked briefing, problem and caption states.
    /// </summary>
    public class Tutorial
    {
        public string menuLabel;
        public string menuDescription;

        private Lesson[] lessons;

        /// <summary>
        /// Creates a tutorial from its facade, loading each lesson's problem.
        /// </summary>
        public Tutorial(TutorialFacade facade, ContentManager content)
        {
            menuLabel = facade.menuLabel;
            menuDescription = facade.menuDescription;

            // Two extra slots hold the intro and end pages. For example, 3 lessons give 5 entries:
            // 0 is the intro, 1 to 3 are the lessons, 4 is the end. Each lesson array in the
            // facade needs at least numberOfLessons entries.
            lessons = new Lesson[facade.numberOfLessons + 2];
            lessons[0] = new Lesson(null, facade.introTitle, facade.introBody, null, null);
            for (int i = 0; i < facade.numberOfLessons; i++)
            {
                // An empty asset name gives a lesson with no problem.
                Problem problem = string.IsNullOrEmpty(facade.lessonAssetName[i])
                    ? null
                    : content.Load<Problem>(facade.lessonAssetName[i]);
                lessons[i + 1] = new Lesson(problem, facade.lessonIntroTitle[i], facade.lessonIntroBody[i],
                    facade.lessonEndTitle[i], facade.lessonEndBody[i]);
            }
            lessons[lessons.Length - 1] = new Lesson(null, null, null, facade.endTitle, facade.endBody);
        }

        /// <summary>
        /// Creates the states of every lesson and links them: the end of a lesson continues to the next one,
        /// the start of a lesson goes back to the previous one, and the last lesson returns to the menu.
        /// </summary>
        /// <returns>The first state of the tutorial.</returns>
        public IGameState startTutorial(IGameState menuState, Gamepad controllingPlayer)
        {
            IGameState first = null;
            IGameState last = null;

            for (int i = 0; i < lessons.Length; i++)
            {
                IGameState[] states = lessons[i].getCaptionedAndInteriorLinkedStates(last != null,
                    i < lessons.Length - 1, menuState, controllingPlayer, i == 0, i == lessons.Length - 1);
                // A lesson that yields no states is skipped, and linking carries on from the last
                // state produced.
                if (states.Length == 0)
                {
                    continue;
                }

                if (last == null)
                {
                    first = states[0];
                    // Only a problem state that opens the tutorial links back to the menu. An
                    // opening briefing gets no back link here.
                    if (first is LessonProblemState)
                    {
                        LinkBack(first, menuState);
                    }
                }
                else
                {
                    LinkForward(last, states[0]);
                    LinkBack(states[0], last);
                }
                last = states[states.Length - 1];
            }

            if (last != null)
            {
                LinkForward(last, menuState);
            }
            // If no lesson produced any state, the caller is sent straight back to the menu.
            return first != null ? first : menuState;
        }

        private static void LinkForward(IGameState state, IGameState next)
        {
            // A state of any other type is left unlinked without notice, here and in LinkBack.
            BriefingState briefing = state as BriefingState;
            LessonProblemState problem = state as LessonProblemState;
            if (briefing != null)
            {
                briefing.AState = next;
            }
            else if (problem != null)
            {
                problem.nextState = next;
            }
        }

        private static void LinkBack(IGameState state, IGameState back)
        {
            BriefingState briefing = state as BriefingState;
            LessonProblemState problem = state as LessonProblemState;
            if (briefing != null)
            {
                briefing.BState = back;
            }
            else if (problem != null)
            {
                problem.backState = back;
            }
        }
    }
}
