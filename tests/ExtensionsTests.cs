/*
 * Checks the list and version helpers: Move on an IList, sorting by each item's text, and version
 * text by release type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tidiness.Extensions;
using Tidiness.Variables;
using Xunit;

namespace Tidiness.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void MoveReturnsTheNewIndexAndRefusesToPassEitherEnd()
        {
            IList list = new List<string> { "a", "b", "c" };
            // The second argument is a step, not a target index: 0 + 1 gives index 1, which Move
            // returns; 2 + 1 and 0 − 1 fall outside the list and throw, as does a negative start,
            // and each of these leaves the list unchanged.
            Assert.Equal(1, list.Move(0, 1));
            Assert.Equal(new[] { "b", "a", "c" }, list);
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Move(0, -1));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Move(2, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Move(-1, 1));
            Assert.Equal(new[] { "b", "a", "c" }, list);
        }

        [Fact]
        public void SortOrdersByTheShownText()
        {
            IList list = new List<object> { new Version(2, 0), "b", 10 };
            list.SortAsc();
            // Items compare by their text, so "10" comes before "2.0" and "b" although 10 is the
            // larger number.
            Assert.Equal(new object[] { 10, new Version(2, 0), "b" }, list);
            list.SortDesc();
            Assert.Equal(new object[] { "b", new Version(2, 0), 10 }, list);
        }

        [Fact]
        public void VersionTextNamesAllButARelease()
        {
            // The beta and alfa texts show three parts and drop the fourth, while a release shows
            // the version as it stands.
            Assert.Equal("1.2.3 beta", new Version(1, 2, 3, 4).ToString(VersionType.Beta));
            Assert.Equal("1.2.3 alfa", new Version(1, 2, 3).ToString(VersionType.Alfa));
            Assert.Equal("1.3", new Version("1.3").ToString(VersionType.Release));
            Assert.Equal("1.0.0 beta", Constants.VersionString);
        }
    }
}
