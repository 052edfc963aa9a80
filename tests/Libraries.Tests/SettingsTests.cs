/*
 * Tests the settings store: a save and load round trip, one load per process through a static
 * cached model, cookie migration from a ".pre" subfolder, and mime queries driven by
 * SupportedFileFormats. Each test works in its own folder under a temp root made for the run.
 * NewProcess clears SettingInfra's static cache by reflection, so the next Load reads from disk as
 * a new process would. SaveSettings depends on Save also setting that cache, so later queries on
 * any folder see the saved model. This shared static state is why every test here joins one
 * collection that never runs in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Infrastructure;
using Infrastructure.Implementation;
using Model.Settings;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>
    /// SettingInfra caches the model once per process in a static field, so every test that saves
    /// or loads settings runs in this one sequential collection.
    /// </summary>
    [CollectionDefinition("settings", DisableParallelization = true)]
    public class SettingsCollection { }

    [Collection("settings")]
    public class SettingsTests
    {
        /// <summary>One temp folder for this test process, removed when it ends.</summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs before the class is first used, so Root exists before any NewDir call, and the exit
        /// handler deletes the whole tree, including every folder NewDir made.
        /// </summary>
        static SettingsTests()
        {
            Directory.CreateDirectory(Root);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Root, true);
        }

        /// <summary>
        /// Each call returns a new empty folder, so no settings.xml exists there until something is
        /// saved into it.
        /// </summary>
        internal static string NewDir()
        {
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Forgets the process-wide cache, as a new process would start.</summary>
        internal static void NewProcess()
        {
            // The private static field is looked up by name; if SettingInfra renames it, GetField
            // returns null and this line throws.
            typeof(SettingInfra).GetField("_settingModel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Saves settings into a new folder; they become the cached settings.</summary>
        internal static SettingModel SaveSettings(string baseUrl, IDictionary<string, string> formats = null)
        {
            var settings = new SettingModel { BaseUrl = baseUrl, SupportedFileFormats = formats ?? new Dictionary<string, string>(), Cookies = new Dictionary<string, string>() };
            // The folder is never used again; what later calls depend on is the cached model that
            // Save leaves behind.
            InfraFactory.CreateInstance<ISettingInfra>(NewDir()).Save(settings);
            return settings;
        }

        [Fact]
        public void Load_ReadsSavedFileOncePerProcess()
        {
            NewProcess();
            string dir = NewDir();
            ISettingInfra infra = InfraFactory.CreateInstance<ISettingInfra>(dir);
            Assert.False(infra.CheckFileExists());
            // With no cache and no file, Load throws FileNotFoundException rather than returning a
            // default model.
            Assert.Throws<FileNotFoundException>(() => infra.Load());

            infra.Save(new SettingModel { BaseUrl = "http://a", IdleTime = 5, Cookies = new Dictionary<string, string> { { "JSESSIONID", "j" } } });
            var settingInfra = new SettingInfra(dir);
            // Right after Save, the cache matches the file, so no reload is reported.
            Assert.False(settingInfra.ShouldReloadSettings());

            NewProcess();
            // With the cache cleared, a reload is reported even though the file on disk has not
            // changed.
            Assert.True(settingInfra.ShouldReloadSettings());
            SettingModel loaded = infra.Load();
            // IdleTime is compared as a long, and the cookie survives the round trip through
            // settings.xml.
            Assert.Equal(("http://a", 5L, "j"), (loaded.BaseUrl, loaded.IdleTime, loaded.Cookies["JSESSIONID"]));

            // A newer file is reported, but Load keeps returning the cached model.
            File.SetLastWriteTime(Path.Combine(dir, "settings.xml"), DateTime.Now.AddMinutes(1));
            Assert.True(settingInfra.ShouldReloadSettings());
            // Loading from a different, empty folder returns the very same instance, so once the
            // cache is set, Load ignores the folder.
            Assert.Same(loaded, InfraFactory.CreateInstance<ISettingInfra>(NewDir()).Load());
        }

        [Fact]
        public void Load_MigratesCookiesFromPreviousVersion()
        {
            string dir = NewDir();
            string pre = Path.Combine(dir, ".pre");
            Directory.CreateDirectory(pre);
            new SettingInfra(pre).Save(new SettingModel { BaseUrl = "old", Cookies = new Dictionary<string, string> { { "ePrintStationTag", "T" } } });
            new SettingInfra(dir).Save(new SettingModel { BaseUrl = "new", Cookies = new Dictionary<string, string>() });
            // Saving filled the cache, so it is cleared here to make Load read both folders from
            // disk and run the migration.
            NewProcess();

            SettingModel loaded = new SettingInfra(dir).Load();

            // BaseUrl comes from the current file, and only the station tag cookie is taken from
            // the ".pre" file, whose folder is deleted afterwards.
            Assert.Equal(("new", "T"), (loaded.BaseUrl, loaded.Cookies["ePrintStationTag"]));
            Assert.False(Directory.Exists(pre));
        }

        [Theory]
        [InlineData("application/pdf", "pdf", true, true)]
        [InlineData("image/png", "img", true, false)]
        [InlineData("application/msword", "doc", false, true)]
        [InlineData("application/vnd.ms-powerpoint", "ppt", false, true)]
        [InlineData("text/plain", "txt", false, true)]
        [InlineData("application/vnd.ms-excel", "xls", false, true)]
        [InlineData("video/mp4", "unknown", false, false)]
        public void MimeQueries_FollowSupportedFileFormats(string mime, string icon, bool supported, bool document)
        {
            // The program's WPF registers the pack scheme; it is registered here as WPF does.
            lock (typeof(UriParser))
                if (!UriParser.IsKnownScheme("pack")) UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            // Saving into a throwaway folder sets the cached model. The instance made next, on
            // another fresh folder, answers from that cache.
            SaveSettings("http://a", new Dictionary<string, string> {
                { "application/pdf", "PDF" }, { "image/png", "Image" }, { "application/msword", "Word" },
                { "application/vnd.ms-powerpoint", "PPT" }, { "text/plain", "TXT" }, { "application/vnd.ms-excel", "Excel" } });
            ISettingInfra infra = InfraFactory.CreateInstance<ISettingInfra>(NewDir());

            // IconExtension returns a Uri whose text ends in the icon file name. In the data, pdf
            // maps to "pdf", png to "img", and a mime absent from the formats to "unknown".
            Assert.EndsWith("icon_file_extension_" + icon + ".png", infra.IconExtension(mime).ToString());
            // In this data only pdf and png count as supported, and every listed format except the
            // image counts as a document. An unlisted mime is neither.
            Assert.Equal((supported, document), (infra.IsSupportedFile(mime), infra.IsDocument(mime)));
        }
    }
}
