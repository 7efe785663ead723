/*
 * Runs single rules directly on files through DoAction, which the tests expect to return the
 * target path when the rule acts and null when the name does not match. The tests cover how file
 * masks and regular expressions match and when an expression is refused. They also cover
 * overwriting on a move, a missing source file, and the shared set that each rule's pattern joins.
 */
using System;
using System.IO;
using Tidiness.Classes.Rules;
using Xunit;
using Action = Tidiness.Classes.Rules.Action;

namespace Tidiness.Tests
{
    [Collection("Serial")]
    public class RuleTests : TempFolder
    {
        /// <summary>
        /// A copy rule with Overwriting, so that a match is seen in what DoAction returns.
        /// </summary>
        private string Match(ExpressionType type, string expression, string fileName, bool caseSensitive = false)
        {
            // Overwriting lets a.txt be copied to out a second time without failing, so a null can
            // only mean no match.
            Rule rule = new Rule { Name = "r", ExpressionType = type, Expression = expression, Action = Action.Copy, Argument = In("out"), CaseSensitive = caseSensitive, Overwriting = true };
            return rule.DoAction(Put("in", fileName));
        }

        [Fact]
        public void FileMaskMatchesTheWholeNameWithQuestionMarkAlternativesAndCase()
        {
            // A mask must cover the whole name; "?" stands for one character or none, so a?.txt
            // takes a.txt and ab.txt but not abc.txt; "|" separates alternatives, and case is
            // ignored unless CaseSensitive is set.
            Assert.NotNull(Match(ExpressionType.FileMask, "*.txt", "a.txt"));
            Assert.Null(Match(ExpressionType.FileMask, "*.txt", "a.txt.bak"));
            Assert.Null(Match(ExpressionType.FileMask, "a.txt", "ba.txt"));
            Assert.NotNull(Match(ExpressionType.FileMask, "a?.txt", "ab.txt"));
            Assert.NotNull(Match(ExpressionType.FileMask, "a?.txt", "a.txt"));
            Assert.Null(Match(ExpressionType.FileMask, "a?.txt", "abc.txt"));
            Assert.NotNull(Match(ExpressionType.FileMask, "*.png|*.txt", "c.txt"));
            Assert.NotNull(Match(ExpressionType.FileMask, "*.TXT", "d.txt"));
            Assert.Null(Match(ExpressionType.FileMask, "*.TXT", "e.txt", caseSensitive: true));
            Assert.Equal(In("out", "f.txt"), Match(ExpressionType.FileMask, "*.txt", "f.txt"));
        }

        [Fact]
        public void RegularExpressionMatchesThePatternItself()
        {
            // A regular expression need only match somewhere in the name.
            Assert.NotNull(Match(ExpressionType.RegExp, @"\d", "a1.txt"));
            Assert.Null(Match(ExpressionType.RegExp, @"\d", "a.txt"));
        }

        [Fact]
        public void AnInvalidRegularExpressionIsRefusedAtSet()
        {
            // The type is set before the expression, as whether "(" is accepted depends on it; the
            // refused assignment leaves Expression null, while a file mask takes "(" as it is.
            Rule rule = new Rule { ExpressionType = ExpressionType.RegExp };
            Assert.ThrowsAny<ArgumentException>(() => rule.Expression = "(");
            Assert.Null(rule.Expression);
            rule.ExpressionType = ExpressionType.FileMask;
            rule.Expression = "(";
            Assert.Equal("(", rule.Expression);
        }

        [Fact]
        public void MoveOverwritesAnExistingTargetOnlyWithOverwriting()
        {
            // Each file's content is its own original path, so reading the target shows which file
            // it is: unchanged after the refused move, and the source's path after the overwriting
            // one.
            string target = Put("out", "a.txt");
            // No ExpressionType is set here, yet "*.txt" acts as a mask.
            Rule rule = new Rule { Name = "r", Expression = "*.txt", Action = Action.Move, Argument = In("out") };
            Assert.Throws<IOException>(() => rule.DoAction(Put("in", "a.txt")));
            Assert.Equal(target, File.ReadAllText(target));

            rule.Overwriting = true;
            Assert.Equal(target, rule.DoAction(In("in", "a.txt")));
            Assert.Equal(In("in", "a.txt"), File.ReadAllText(target));
        }

        [Fact]
        public void AFileThatIsGoneThrows()
        {
            Rule rule = new Rule { Name = "r", Expression = "*", Action = Action.Move, Argument = In("out") };
            // A source path with no file throws FileNotFoundException rather than returning null.
            Assert.Throws<FileNotFoundException>(() => rule.DoAction(In("gone.txt")));
        }

        [Fact]
        public void ARulesExpressionJoinsTheSharedSetOnce()
        {
            // The first rule makes sure the pattern is present before counting; the second, once
            // trimmed, equals it, so it is found in Expressions.Instance and the count stays the
            // same.
            new Rule { Expression = "*.tidiness-test" };
            int count = Expressions.Instance.Count;
            new Rule { Expression = " *.tidiness-test " };
            Assert.Contains("*.tidiness-test", Expressions.Instance);
            Assert.Equal(count, Expressions.Instance.Count);
        }
    }
}
