/*
 * Exercises HotkeyConfig's static Hotkeys collection against a temporary JSON file, without
 * registering any keys. Load keeps the same collection instance. For a missing file it returns
 * true without creating one. For a corrupt file it returns false, falls back to the defaults and
 * rewrites the file, so the next Load succeeds. Mods uses the Win32 modifier bits (2 Ctrl, 4
 * Shift) and Vkc holds virtual-key codes, for example 0x26 for Up and 0x5A for Z.
 */
using DrataFen.Config;
using DrataFen.Hotkey;
using DrataFen.Windows.Pages.SubPage;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DrataFen.Tests.Hotkeys
{
    /// <summary>
    /// HotkeyConfig on a temporary hotkey file; registration (main window) is not reached.
    /// </summary>
    public class HotkeyConfigTests : IDisposable
    {
        /// <summary>
        /// Each instance has its own file. File.Delete does not throw when a test never created it.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        public void Dispose()
        {
            File.Delete(path);
        }

        private static HotkeyConf Conf(HotkeyType type)
        {
            // Single also fails the test if a type has no conf or more than one.
            return HotkeyConfig.Hotkeys.Single(x => x.Type == type);
        }

        private static bool AllDefault()
        {
            return HotkeyConfig.Hotkeys.All(x => HotkeyConfig.IsDefault(x.Mods, x.Vkc, x.Type));
        }

        [Fact]
        public void SaveThenLoadGivesTheSameConfsInTheSameCollection()
        {
            var hotkeys = HotkeyConfig.Hotkeys;
            Assert.True(HotkeyConfig.Load(path));
            Assert.False(File.Exists(path));
            // Ctrl + Shift + Z, which differs from the Region default.
            Conf(HotkeyType.Region).Mods = 6;
            Conf(HotkeyType.Region).Vkc = 0x5A;
            var saved = HotkeyConfig.Hotkeys.Select(x => (x.Type, x.Mods, x.Vkc)).ToList();
            HotkeyConfig.Save(path);

            // Restoring the default first means the reload must bring back the saved combination,
            // not just keep the in-memory one.
            HotkeyConfig.RestoreDefaults(HotkeyType.Region, false);
            Assert.True(HotkeyConfig.Load(path));
            Assert.Same(hotkeys, HotkeyConfig.Hotkeys);
            Assert.Equal(saved, HotkeyConfig.Hotkeys.Select(x => (x.Type, x.Mods, x.Vkc)));
        }

        [Fact]
        public void CorruptFileGivesTheDefaultsAndIsRewritten()
        {
            // The JSON is truncated partway through an object, so it cannot be parsed.
            File.WriteAllText(path, "[{\"Type\":1,\"Mods\":");
            Assert.False(HotkeyConfig.Load(path));
            Assert.True(AllDefault());
            Assert.Equal(13, HotkeyConfig.Hotkeys.Count);
            // The first Load wrote the defaults back, so this one reads a valid file.
            Assert.True(HotkeyConfig.Load(path));
            Assert.True(AllDefault());
        }

        [Fact]
        public void RestoreDefaultsOfOneTypeLeavesTheOthers()
        {
            HotkeyConfig.Load(path);
            Conf(HotkeyType.Show).Mods = 1;
            Conf(HotkeyType.Region).Vkc = 0x5A;

            // The returned conf is the instance in the collection, now reset to Ctrl + Up.
            var show = HotkeyConfig.RestoreDefaults(HotkeyType.Show, false);
            Assert.Same(Conf(HotkeyType.Show), show);
            Assert.Equal((2u, 0x26u), (show.Mods, show.Vkc));
            Assert.Equal(0x5Au, Conf(HotkeyType.Region).Vkc);
        }

        [Fact]
        public void KeyComboIsFreeOnlyForItsOwnAction()
        {
            HotkeyConfig.Load(path);
            var region = Conf(HotkeyType.Region);
            // A combination counts as free for the conf that already holds it, and as taken for
            // any other conf.
            Assert.True(HotkeyConfig.IsKeyComboFree(region.Mods, region.Vkc, region));
            Assert.False(HotkeyConfig.IsKeyComboFree(region.Mods, region.Vkc, Conf(HotkeyType.Fullscreen)));
            Assert.True(HotkeyConfig.IsKeyComboFree(6, 0x5A, Conf(HotkeyType.Fullscreen)));
        }

        [Fact]
        public void IsDefaultComparesWithTheTypesOwnDefault()
        {
            Assert.True(HotkeyConfig.IsDefault(2, 0x26, HotkeyType.Show));
            Assert.False(HotkeyConfig.IsDefault(2, 0x26, HotkeyType.Fullscreen));
            Assert.False(HotkeyConfig.IsDefault(6, 0x26, HotkeyType.Show));
        }

        [Fact]
        public void ViewModelBuildsEachSlotFromTheStoredConfs()
        {
            HotkeyConfig.Load(path);
            Conf(HotkeyType.Fullscreen).Mods = 6;
            Conf(HotkeyType.Fullscreen).Vkc = 0x5A;

            // Nothing is registered, so Registered stays false. The recording hotkeys are shown as
            // fixed bracketed strings, and the others are built from the stored confs.
            var vm = new CaptureButtonsViewModel(HotkeyConfig.Hotkeys);
            Assert.Same(Conf(HotkeyType.Show), vm.ShowConf);
            Assert.Equal("Ctrl + Up", vm.ShowHotkey.ToString());
            Assert.True(vm.ShowHotkey.IsDefault);
            Assert.Equal("Ctrl + Shift + Z", vm.FullScreenHotKey.ToString());
            Assert.False(vm.FullScreenHotKey.IsDefault);
            Assert.False(vm.FullScreenHotKey.Registered);
            Assert.Equal("[ALT + SHIFT + R]", vm.RecordingHotKeyString);
            Assert.Same(Conf(HotkeyType.StopRecordingHotKeyType), vm.StopRecordingHotKeyConf);
            Assert.Equal("[ALT + SHIFT + S]", vm.StopRecordingHotKeyString);
            Assert.Same(Conf(HotkeyType.RegionRecording), vm.RegionRecordingConf);
            Assert.Equal("Ctrl + Shift + R", vm.RegionRecordingHotKey.ToString());
        }
    }
}
