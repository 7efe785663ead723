/*
 * Tests settings persistence and setting groups. Settings are written to and read from the data
 * file in a temporary working directory, and Load is checked on bad and unknown entries. A Group
 * is checked for refusing changes to its members once locked and for reporting value changes
 * through its indexer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tidiness.Variables;
using Tidiness.Windows.Notifications;
using Xunit;

namespace Tidiness.Tests
{
    [Collection("Serial")]
    public class SettingsTests : TempWorkingFolder
    {
        [Fact]
        public void SaveThenLoadGivesBackTheValues()
        {
            Settings settings = new Settings();
            // Save is expected to return false while nothing has changed, and true once values
            // differ, after which NeedSave is cleared.
            Assert.False(settings.Save());
            settings["Window"]["Topmost"] = true;
            settings["General"]["OrderDirectories"] = false;
            Assert.True(settings.Save());
            Assert.False(settings.NeedSave);

            Settings loaded = new Settings();
            Assert.True(loaded.Load());
            Assert.True(loaded["Window"].Get<bool>("Topmost"));
            Assert.False(loaded["General"].Get<bool>("OrderDirectories"));
            // CheckForUpdates was not changed before saving and is expected to read back as true.
            Assert.True(loaded["General"].Get<bool>("CheckForUpdates"));
            Assert.Empty(Notifications.Errors);
        }

        [Fact]
        public void ABadValueIsReportedAndSkippedAndUnknownNamesAreSkipped()
        {
            // Trace: the Unknown group and the Unknown setting are skipped without an error;
            // "maybe" is not a bool, so Topmost keeps false and one error names it; the two valid
            // False values are read.
            File.WriteAllText(Settings.DataFile, @"<?xml version=""1.0"" encoding=""utf-8""?>
<Settings Version=""1.0.0"">
	<Group Name=""Unknown"">
		<Setting Name=""Topmost"">True</Setting>
	</Group>
	<Group Name=""Window"">
		<Setting Name=""Unknown"">nonsense</Setting>
		<Setting Name=""Topmost"">maybe</Setting>
		<Setting Name=""MinimizeOnClose"">False</Setting>
	</Group>
	<Group Name=""Notification"">
		<Setting Name=""ShowNotifications"">False</Setting>
	</Group>
</Settings>");
            Settings settings = new Settings();

            // Load still returns true although one value was bad.
            Assert.True(settings.Load());
            Assert.False(settings["Window"].Get<bool>("Topmost"));
            Assert.False(settings["Window"].Get<bool>("MinimizeOnClose"));
            Assert.False(settings["Notification"].Get<bool>("ShowNotifications"));
            Assert.Contains("Topmost", Assert.Single(Notifications.Errors));
        }
    }

    public class GroupTests
    {
        [Fact]
        public void ALockedGroupRefusesAddRemoveAndClear()
        {
            // The collection initializer adds "a" before Lock; after locking, adding, removing and
            // clearing throw NotSupportedException, and the one member stays.
            Group group = new Group("g", 1) { { "a", true } };
            group.Lock();
            Assert.Throws<NotSupportedException>(() => group.Add("b", true));
            Assert.Throws<NotSupportedException>(() => group.Remove("a"));
            Assert.Throws<NotSupportedException>(() => group.Clear());
            Assert.Single(group);
        }

        [Fact]
        public void TheIndexerRaisesSettingChangedWithTheOldAndNewValues()
        {
            Group group = new Group("g", 1) { { "a", true } };
            List<SettingChangedEventArgs> changes = new List<SettingChangedEventArgs>();
            // changes.Add can serve as the handler because the event passes a single
            // SettingChangedEventArgs.
            group.SettingChanged += changes.Add;

            group["a"] = false;

            SettingChangedEventArgs change = Assert.Single(changes);
            Assert.Equal((group, "a", (object)true, (object)false), (change.Group, change.Setting, change.OldValue, change.NewValue));
            Assert.False(group.Get<bool>("a"));
            // The indexer only changes existing names; an unknown one throws KeyNotFoundException
            // rather than being added.
            Assert.Throws<KeyNotFoundException>(() => group["b"] = true);
        }
    }
}
