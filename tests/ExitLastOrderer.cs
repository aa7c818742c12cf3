using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("BrariRa.Go.Tests.ExitLastOrderer", "BrariRaGo.Tests")]

namespace BrariRa.Go.Tests
{
    /// <summary>
    /// Runs the "Exit" collection, which ends the one game of the run, after all the others.
    /// </summary>
    public class ExitLastOrderer : ITestCollectionOrderer
    {
        /// <summary>
        /// OrderBy is stable, so every collection but "Exit" keeps its order, and "Exit" (key 1)
        /// goes last.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(collection => collection.DisplayName == "Exit" ? 1 : 0);
        }
    }
}
