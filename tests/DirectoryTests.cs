/*
 * Exercises the folder-ordering class against real files in a fresh temporary folder. Each test
 * puts files in place with Put and builds a Directory through Folder and Rule. It then runs
 * CheckFiles, Refresh or DeleteContent and compares the whole tree, as listed by Files, with the
 * expected result. The watcher tests poll with WaitFor, since ordering then happens off the test
 * thread. The second class round-trips the folder list through Save and Load in a temporary
 * working directory, and every test reads errors back from Notifications.Errors, which the base
 * class empties first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Tidiness.Classes.Rules;
using Tidiness.Windows.Notifications;
using Xunit;
using Action = Tidiness.Classes.Rules.Action;
using Directory = Tidiness.Classes.Directory;

namespace Tidiness.Tests
{
    /// <summary>
    /// The "Serial" collection keeps these classes from running in parallel with the other members
    /// of that collection, because they share the static error list, App.Settings and, in some
    /// cases, the process's current directory.
    /// </summary>
    [Collection("Serial")]
    public class DirectoryTests : TempFolder
    {
        /// <summary>
        /// Every test folder is Root/in, and the rules are added in the order given, which is the
        /// order the tests expect them to be tried.
        /// </summary>
        private Directory Folder(params Rule[] rules)
        {
            Directory directory = new Directory { Name = "Složka", Path = In("in") };
            directory.Rules.AddRange(rules);
            return directory;
        }

        /// <summary>
        /// Names each rule after its pattern and always uses a regular expression, so a rename
        /// replaces the matched text: "^a" with "z" turns a.txt into z.txt.
        /// </summary>
        private static Rule Rule(string expression, Action action, string argument, bool final = false)
        {
            return new Rule { Name = expression, ExpressionType = ExpressionType.RegExp, Expression = expression, Action = action, Argument = argument, Final = final };
        }

        private string[] Files()
        {
            // Paths are cut after Root and its separator and then sorted, so the whole tree can be
            // compared in one Assert.Equal; the expected lists use '/' and are converted to the
            // platform separator.
            return System.IO.Directory.GetFiles(Root, "*", SearchOption.AllDirectories).Select(f => f.Substring(Root.Length + 1)).OrderBy(f => f).ToArray();
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls at most 100 times with 50 ms pauses, so for about five seconds, and checks
            // once more at the end so that a condition met during the last pause still counts.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void CheckFilesRunsEachFileThroughTheRulesInOrder()
        {
            Put("in", "a.txt");
            Put("in", "b.log");
            Put("in", "c.dat");
            Put("in", "sub", "d.txt");
            // Trace: a.txt is copied to copies, then moved to texts and renamed there to z.txt, so
            // the copy keeps its name and later rules follow the moved file; b.log becomes b.old
            // and, being final, skips the .old rule; c.dat matches nothing; sub/d.txt is left
            // alone since Recursively is off.
            Directory directory = Folder(
                Rule(@"\.txt$", Action.Copy, In("copies")),
                Rule(@"\.txt$", Action.Move, In("texts")),
                Rule(@"^a", Action.Rename, "z"),
                Rule(@"\.log$", Action.Rename, ".old", final: true),
                Rule(@"\.old$", Action.Move, In("never")));

            directory.CheckFiles();

            Assert.Equal(new[] { "copies/a.txt", "in/b.old", "in/c.dat", "in/sub/d.txt", "texts/z.txt" }.Select(f => f.Replace('/', Path.DirectorySeparatorChar)), Files());
            Assert.Empty(Notifications.Errors);
        }

        [Fact]
        public void RecursivelyOrdersTheSubfoldersToo()
        {
            Put("in", "sub", "d.txt");
            Directory directory = Folder(Rule(@"\.txt$", Action.Move, In("texts")));
            // With Recursively on, the file in the subfolder is ordered as well.
            directory.Recursively = true;

            directory.CheckFiles();

            Assert.True(File.Exists(In("texts", "d.txt")));
        }

        [Fact]
        public void AFileAlreadyAtItsMoveTargetStaysThere()
        {
            // The file already sits in the move target, a subfolder of the ordered folder, and the
            // test expects it to stay where it is with no error reported.
            Put("in", "Pictures", "old.jpg");
            Rule rule = Rule(@"\.jpg$", Action.Move, In("in", "Pictures"));
            rule.Overwriting = true;
            Directory directory = Folder(rule);
            directory.Recursively = true;

            directory.CheckFiles();

            Assert.True(File.Exists(In("in", "Pictures", "old.jpg")));
            Assert.Empty(Notifications.Errors);
        }

        [Fact]
        public void AFileThatFailsIsReportedAndTheOthersGoOn()
        {
            // The existing texts/a.txt makes the move of in/a.txt fail, as Overwriting is off;
            // a.txt is expected to stay unrenamed, b.txt to still be moved, and exactly one error
            // to name the failed file.
            Put("texts", "a.txt");
            Put("in", "a.txt");
            Put("in", "b.txt");
            Directory directory = Folder(Rule(@"\.txt$", Action.Move, In("texts")), Rule(@"^a", Action.Rename, "z"));

            directory.CheckFiles();

            Assert.True(File.Exists(In("in", "a.txt")));
            Assert.True(File.Exists(In("texts", "b.txt")));
            Assert.Contains(In("in", "a.txt"), Assert.Single(Notifications.Errors));
        }

        [Fact]
        public void RefreshOrdersAndWatchesTheFolderWhileOrderDirectoriesIsOn()
        {
            // A fresh Settings leaves OrderDirectories at its default, which this test needs to be
            // on.
            App.Settings = new Variables.Settings();
            Put("in", "a.txt");
            using (Directory directory = Folder(Rule(@"\.txt$", Action.Move, In("texts")), Rule("^", Action.Rename, "x_")))
            {
                // Refresh first orders what is already there: a.txt is moved, then renamed to
                // x_a.txt by the "^" rule, which puts x_ in front of any name.
                directory.Refresh();
                Assert.True(File.Exists(In("texts", "x_a.txt")));

                Put("in", "b.txt");
                Put("in", "c.dat");
                // New arrivals are ordered by the watcher on its own, so the test waits: b.txt is
                // moved and renamed, while c.dat is only renamed in place.
                Assert.True(WaitFor(() => File.Exists(In("texts", "x_b.txt")) && File.Exists(In("in", "x_c.dat"))));
                // The rules' own rename inside the folder is not taken for a new arrival.
                Thread.Sleep(500);
                // The expected list rules out a second pass over x_c.dat, which would give
                // x_x_c.dat.
                Assert.Equal(new[] { "in/x_c.dat", "texts/x_a.txt", "texts/x_b.txt" }.Select(f => f.Replace('/', Path.DirectorySeparatorChar)), Files());
            }
        }

        [Fact]
        public void TheWatcherOrdersAFileOnlyOnceItsWriterClosesIt()
        {
            App.Settings = new Variables.Settings();
            using (Directory directory = Folder(Rule(@"\.txt$", Action.Move, In("texts"))))
            {
                directory.Refresh();
                // Opened outside, then moved in, as on Linux the lock follows the open.
                using (new FileStream(In("a.txt"), FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // The file is still held open with no sharing when it arrives, and half a
                    // second later it must not have been ordered yet.
                    File.Move(In("a.txt"), In("in", "a.txt"));
                    Thread.Sleep(500);
                    Assert.False(File.Exists(In("texts", "a.txt")));
                }
                // Once the stream is closed, the watcher is expected to move the file within the
                // WaitFor limit, with no error left from the earlier wait.
                Assert.True(WaitFor(() => File.Exists(In("texts", "a.txt"))));
                Assert.Empty(Notifications.Errors);
            }
        }

        [Fact]
        public void RefreshCreatesTheFolderAndWatchesNothingWhileOrderDirectoriesIsOff()
        {
            App.Settings = new Variables.Settings();
            // Turns watching off; Refresh is still expected to create the missing folder.
            App.Settings["General"]["OrderDirectories"] = false;
            using (Directory directory = Folder(Rule(@"\.txt$", Action.Move, In("texts"))))
            {
                directory.Refresh();
                Assert.True(System.IO.Directory.Exists(In("in")));

                Put("in", "a.txt");
                // After half a second a.txt is still in place, showing that nothing ordered it.
                Thread.Sleep(500);
                Assert.True(File.Exists(In("in", "a.txt")));
            }
        }

        [Fact]
        public void DeleteContentEmptiesTheFolderAndKeepsIt()
        {
            Put("in", "a.txt");
            Put("in", "sub", "b.txt");
            // Files and subfolders are expected to go, while the folder itself remains.
            Folder().DeleteContent();

            Assert.True(System.IO.Directory.Exists(In("in")));
            Assert.Empty(System.IO.Directory.GetFileSystemEntries(In("in")));
        }

        [Fact]
        public void ExpandVariablesReplacesDefinedVariablesAndRefusesUndefinedOnes()
        {
            // %NAME% is replaced by the variable's value; an undefined name throws
            // ArgumentException from ExpandVariables, and the Path setter refuses it as well.
            Environment.SetEnvironmentVariable("TIDINESS_TEST", "value");
            Assert.Equal("a/value/b", Directory.ExpandVariables("a/%TIDINESS_TEST%/b"));
            Assert.Throws<ArgumentException>(() => Directory.ExpandVariables("%TIDINESS_UNDEFINED%"));
            Assert.Throws<ArgumentException>(() => new Directory { Path = "%TIDINESS_UNDEFINED%" });
        }
    }

    [Collection("Serial")]
    public class DirectoryListTests : TempWorkingFolder
    {
        [Fact]
        public void SaveThenLoadGivesBackTheFoldersAndTheirRules()
        {
            // Covers each stored field: one folder is Temporary and has no rules, the other is
            // Recursively with a trailing separator on its path and rules that use both expression
            // types and every flag.
            Directory empty = new Directory { Name = "Prázdná", Path = In("empty"), Temporary = true };
            Directory full = new Directory { Name = "Stažené", Path = In("in") + Path.DirectorySeparatorChar, Recursively = true };
            full.Rules.Add(new Rule { Name = "Obrázky", ExpressionType = ExpressionType.FileMask, Expression = "*.png", Action = Action.Copy, Argument = In("png"), CaseSensitive = true });
            full.Rules.Add(new Rule { Name = "Čísla", ExpressionType = ExpressionType.RegExp, Expression = @"(\d+)", Action = Action.Rename, Argument = "<$1>", Overwriting = true, Final = true });

            Assert.True(Directory.Save(new[] { empty, full }));
            List<object> items = new List<object>();
            Assert.True(Directory.Load(items));

            // ToString is expected to give each folder's Name, in the saved order.
            Assert.Equal(new[] { "Prázdná", "Stažené" }, items.Select(i => i.ToString()));
            Directory loadedEmpty = (Directory)items[0], loaded = (Directory)items[1];
            Assert.Equal((In("empty"), true, false), (loadedEmpty.Path, loadedEmpty.Temporary, loadedEmpty.Recursively));
            Assert.Empty(loadedEmpty.Rules);
            // The trailing separator is expected to be dropped on the round trip.
            Assert.Equal((In("in"), false, true), (loaded.Path, loaded.Temporary, loaded.Recursively));
            Assert.Equal(2, loaded.Rules.Count);
            foreach (var (saved, read) in full.Rules.Zip(loaded.Rules))
            {
                Assert.Equal((saved.Name, saved.ExpressionType, saved.Expression, saved.Action, saved.Argument, saved.CaseSensitive, saved.Overwriting, saved.Final),
                    (read.Name, read.ExpressionType, read.Expression, read.Action, read.Argument, read.CaseSensitive, read.Overwriting, read.Final));
            }
            Assert.Empty(Notifications.Errors);
        }

        [Fact]
        public void NoFileLoadsNothingAndABrokenOneIsReported()
        {
            List<object> items = new List<object>();
            // With no data file, Load returns false without reporting anything.
            Assert.False(Directory.Load(items));
            Assert.Empty(Notifications.Errors);

            // The file written here is expected to be rejected: Load returns false, adds no
            // folders and reports exactly one error.
            File.WriteAllText(Directory.DataFile, "<Directories>\n\t<Directory Name=\"a\" Path=\"\" Temporary=\"False\" Recursively=\"False\" />\n</Directories>");
            Assert.False(Directory.Load(items));
            Assert.Empty(items);
            Assert.Single(Notifications.Errors);
        }
    }
}
