/*
 * Quiz helpers: one maps a count of quizzes to a level, the other draws random standalone quizzes
 * so that no Id and no Category repeat.
 */
using System.Collections.Generic;
using System.Linq;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.Helpers
{
    public static class QuizHelper
    {
        /// <summary>
        /// 0 to 2 gives level 1, 3 to 5 gives level 2, and 6 or more gives level 3.
        /// </summary>
        public static uint GetLevel(uint numberOfQuiz)
        {
            if (numberOfQuiz < 3)
                return 1;

            if (numberOfQuiz < 6)
                return 2;

            return 3;
        }

        public static IEnumerable<StandaloneGameQuiz> TryGetDistinctRandomStandaloneQuizzes(
            this IEnumerable<StandaloneGameQuiz> quizzes, uint requestedCount = 2, IRandom random = null)
        {
            if (random == null)
            {
                random = SystemRandom.Instance;
            }

            byte trials = 0;
            IList<StandaloneGameQuiz> selectedQuizzes = new List<StandaloneGameQuiz>();
            var allQuizzes = quizzes as IList<StandaloneGameQuiz> ?? quizzes.ToList();

            if (allQuizzes.Any())
            {
                do
                {
                    int randomIndex = random.Next(0, allQuizzes.Count);
                    var randomQuiz = allQuizzes.ElementAt(randomIndex);

                    if (!selectedQuizzes.Select(r => r.Id).Contains(randomQuiz.Id) &&
                        !selectedQuizzes.Select(r => r.Category).Contains(randomQuiz.Category))
                    {
                        selectedQuizzes.Add(randomQuiz);
                    }
                } while (selectedQuizzes.Count < requestedCount && trials++ < 5);
            }

            return selectedQuizzes;
        }
    }
}
