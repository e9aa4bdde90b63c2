/*
 * Saved data and the game's utilities: voice clips, user data across launches, kid flags and
 * texts, the reset of the levels in the settings, request caches and XML files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts with Play.Launch. Files are written under Play.DataPath and the
    /// ConstantPath paths, and Play.Relaunch reloads what was saved.
    /// </summary>
    public class SavedDataTests
    {
        [Fact]
        public void VoiceClipIsTrimmedSavedAsWavAndDeleted()
        {
            Play.Launch();
            float[] voice = new float[100];
            // Twenty loud samples at indices 40 to 59 alternate 0.5 and -0.8, so the peak
            // magnitude is 0.8 and the silence threshold a tenth of it, 0.08.
            for (int i = 40; i < 60; i++) voice[i] = i % 2 == 0 ? 0.5f : -0.8f;
            voice[5] = voice[95] = 0.05f; // under a tenth of the 0.8 peak: silence
            // 100 samples, one channel, 100 Hz: one second of sound.
            AudioClip clip = AudioClip.Create("voice", 100, 1, 100, false);
            clip.SetData(voice, 0);
            // 0.1 s of padding at 100 Hz keeps 10 samples on each side of the loud part (40..59).
            AudioClip trimmed = FileManager.TrimSilence(clip, 0.1f);
            float[] kept = new float[trimmed.samples];
            trimmed.GetData(kept, 0);
            // The kept samples are 30 to 69: 10 of padding, the 20 loud ones and 10 more. The 0.05
            // samples at 5 and 95 fall outside.
            Assert.Equal(voice.Skip(30).Take(40), kept);

            // SaveAudioClip adds the .wav extension to the name it gets, as the path read back
            // shows.
            Assert.True(FileManager.SaveAudioClip(trimmed, "parentsSounds/voice"));
            string path = Path.Combine(Play.DataPath, "parentsSounds", "voice.wav");
            byte[] wav = File.ReadAllBytes(path);
            // Reads four bytes at 0 and 36 and eight at 8, so the joined text has two spaces where
            // the fmt tag's own trailing space meets the separator.
            Assert.Equal("RIFF WAVEfmt  data", string.Join(" ", new[] { 0, 8, 36 }.Select(at => Encoding.ASCII.GetString(wav, at, at == 8 ? 8 : 4))));
            // RIFF size, fmt size, rate, byte rate, data size; PCM, channels, block align, bits
            Assert.Equal(new[] { 44 + 80 - 8, 16, 100, 200, 80 }, new[] { 4, 16, 24, 28, 40 }.Select(at => BitConverter.ToInt32(wav, at)));
            // PCM format 1, one channel, two bytes per frame, 16 bits per sample.
            Assert.Equal(new short[] { 1, 1, 2, 16 }, new[] { 20, 22, 32, 34 }.Select(at => BitConverter.ToInt16(wav, at)));
            // Each float is scaled by 32767 and the cast truncates toward zero: 0.5 gives 16383
            // and -0.8 gives -26213. The samples are read from offset 44 on.
            Assert.Equal(kept.Select(s => (short)(s * 32767)), Enumerable.Range(0, 40).Select(i => BitConverter.ToInt16(wav, 44 + 2 * i)));

            // Stereo: both channels are trimmed together, by whole frames, and all of them are saved.
            float[] stereo = new float[200];
            // Interleaved data: floats 81 to 119 cover frames 40 to 59, since float 81 is the
            // second channel of frame 40 and float 119 the second of frame 59. Ten frames of
            // padding on each side keep frames 30 to 69, floats 60 to 139.
            for (int i = 81; i < 120; i++) stereo[i] = 0.5f;
            clip = AudioClip.Create("stereo", 100, 2, 100, false);
            clip.SetData(stereo, 0);
            trimmed = FileManager.TrimSilence(clip, 0.1f);
            // samples counts frames, so the buffer is doubled for the two channels.
            kept = new float[trimmed.samples * 2];
            trimmed.GetData(kept, 0);
            Assert.Equal(stereo.Skip(60).Take(80), kept);
            FileManager.SaveAudioClip(trimmed, "parentsSounds/stereo");
            wav = File.ReadAllBytes(Path.Combine(Play.DataPath, "parentsSounds", "stereo.wav"));
            // 40 frames of two 16-bit channels give 160 data bytes after the 44-byte header.
            Assert.Equal((44 + 160, 160), (wav.Length, BitConverter.ToInt32(wav, 40)));

            FileManager.DeleteAudioClip("parentsSounds/voice"); // no extension added here
            Assert.True(File.Exists(path));
            FileManager.DeleteAudioClip("parentsSounds/voice.wav");
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void UserDataSurvivesARelaunch()
        {
            Play.Launch();
            // SetSound(false) brings AudioListener.volume, which is global, to 0; the finally
            // block restores it for the other tests.
            try
            {
                AccountManager account = AccountManager.Instance;
                account.SetSound(false);
                account.SetLanguage("fr");
                account.Accent = 3;
                // The new kid is made current before the time is added, so the 125 seconds go to
                // it.
                KidData zoe = account.CurrentKid = account.CreateLocalKid("Zoe");
                account.UpdateTimeOnCurrentKid(125);
                Texture2D picture = new Texture2D(4, 2);
                // ChangePicture returns the texture it was given.
                Assert.Same(picture, zoe.ChangePicture(picture, "photos/zoe.png"));

                Play.Relaunch();
                UserData user = AccountManager.Instance.user;
                KidData kid = user.currentKid;
                // After the relaunch the sound setting is applied again, with AudioListener.volume
                // at 0, and the language and accent are read back.
                Assert.Equal((false, 0f, "fr", 3), (user.sound, AudioListener.volume, user.currentLanguage, AccountManager.Instance.Accent));
                // The current kid is the very object held in the kids list, not a separate copy.
                Assert.Same(user.kids.Single(k => k.firstname == "Zoe"), kid);
                Assert.Equal(125u, kid.state.totalTime);
                Assert.True(DateTime.Now - kid.state.lastSessionDate < TimeSpan.FromMinutes(1));
                // The picture is saved as base64 text in pictureData and checked as bytes below.
                byte[] png = Convert.FromBase64String(kid.pictureData);
                Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 0, 4, 0, 0, 0, 2 }, png.Take(4).Concat(png.Skip(16).Take(8)));
                // Only the file name of the picture path is kept, and pictureUrl stays null.
                Assert.Equal(("zoe.png", null), (kid.pictureName, kid.pictureUrl));
            }
            finally
            {
                AudioListener.volume = 1f;
            }
        }

        [Fact]
        public void KidPlayedBeforeLoginIsKeptAndAttached()
        {
            Play.Launch();
            AccountManager account = AccountManager.Instance;
            // 300 seconds are recorded on the kid used before any login.
            account.UpdateTimeOnCurrentKid(300);
            // Enter decodes a login reply with a token and a user; the account then counts as
            // connected, with no kids.
            Enter();
            Assert.True(account.IsConnected() && account.user.kids.Count == 0);

            // Going back to the unlogged account restores that kid with its 300 seconds, though no
            // file exists at PATH_USER_DATA_NOT_LOGGED_IN.
            account.UseNonLoggedInAccount();
            Assert.False(account.IsConnected());
            Assert.Equal(300u, account.CurrentKid.state.totalTime);
            Assert.False(File.Exists(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN));

            Enter();
            // The account's kid is named with a leading space and in lower case, yet the attach
            // matches it to the unlogged kid and returns the account's own object.
            KidData onAccount = account.CreateLocalKid(" kid");
            KidData attached = account.AttachNonLoggedInKid();
            Assert.Same(onAccount, attached); // same name, the unlogged one played longer: its state wins
            Assert.Equal(300u, attached.state.totalTime);
            // A second attach finds nothing left to attach and returns null.
            Assert.Null(account.AttachNonLoggedInKid());
        }

        [Fact]
        public void KidFlagsAndTexts()
        {
            Play.Launch();
            KidData kid = AccountManager.Instance.CurrentKid; // made here, waiting to be created
            kid.ChangePicture(new Texture2D(2, 2), "a.png");
            // A kid still waiting to be created keeps STATE_CREATE when an update is set.
            kid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
            Assert.Equal(KidFlagUpdate.STATE_CREATE, kid.FlagUpdate);
            kid.flagSend = KidFlagSend.STATE_SEND;
            kid.state.lastUpdate = DateTime.MinValue;
            // Setting STATE_NONE also resets flagSend to STATE_NONE and leaves lastUpdate as it
            // was.
            kid.FlagUpdate = KidFlagUpdate.STATE_NONE;
            Assert.Equal((KidFlagSend.STATE_NONE, DateTime.MinValue), (kid.flagSend, kid.state.lastUpdate));
            // Once the flag is clear, a new picture sets STATE_UPDATE_WITH_AVATAR and stamps
            // lastUpdate.
            kid.ChangePicture(new Texture2D(2, 2), "b.png");
            Assert.Equal(KidFlagUpdate.STATE_UPDATE_WITH_AVATAR, kid.FlagUpdate);
            Assert.NotEqual(DateTime.MinValue, kid.state.lastUpdate);
            kid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
            // A null texture returns null, yet it still raises the flag from STATE_UPDATE to the
            // avatar update.
            Assert.Null(kid.ChangePicture(null, "c.png"));
            Assert.Equal(KidFlagUpdate.STATE_UPDATE_WITH_AVATAR, kid.FlagUpdate);
            // STATE_DELETE replaces the avatar update flag as set.
            kid.FlagUpdate = KidFlagUpdate.STATE_DELETE;
            Assert.Equal(KidFlagUpdate.STATE_DELETE, kid.FlagUpdate);

            // 90061 seconds are 86400 + 3600 + 60 + 1: one day, one hour and one minute, with the
            // last second dropped.
            kid.state.totalTime = 90061;
            Assert.Equal("1 d 01 h 01 min", kid.GetTotalPlayTime());
            // Under a minute, the total reads N/A.
            kid.state.totalTime = 59;
            Assert.Equal("N/A", kid.GetTotalPlayTime());
            kid.state.lastSessionTime = 125;
            Assert.Equal("N/A", kid.GetLastSessionDateAndPlayTime()); // never played
            // 125 seconds show as 02 min with the seconds dropped; at 30 seconds, under a minute,
            // only the date is shown.
            kid.state.lastSessionDate = new DateTime(2024, 3, 7);
            string day = kid.state.lastSessionDate.ToString("MM/dd/yyyy"); // the phone's date separator
            Assert.Equal(day + " (02 min)", kid.GetLastSessionDateAndPlayTime());
            kid.state.lastSessionTime = 30;
            Assert.Equal(day, kid.GetLastSessionDateAndPlayTime());
        }

        [Fact]
        public void KidListIsSortedCountedAndChecked()
        {
            Play.Launch();
            AccountManager account = AccountManager.Instance;
            KidData zoe = account.CreateLocalKid("Zoe");
            account.CreateLocalKid("Ben");
            // A kid made with no name is named Kid, numbered 2 because the current kid already has
            // that name.
            Assert.Equal("Kid 2", account.CreateLocalKid(null).FirstName);
            account.SortKidList();
            // Sorted by first name: Kid comes before Kid 2.
            Assert.Equal(new[] { "Ben", "Kid", "Kid 2", "Zoe" }, account.user.kids.Select(k => k.firstname));
            Assert.False(account.FirstNameAlreadyExistsInOtherKid("Kid")); // the current kid's own name
            Assert.True(account.FirstNameAlreadyExistsInOtherKid("Zoe"));
            zoe.FlagUpdate = KidFlagUpdate.STATE_DELETE;
            // Four kids with one flagged for deletion leave three counted.
            Assert.Equal(3, account.GetCountKidsNonRemoved());
            Assert.True(account.FirstNameAlreadyExistsInOtherKid("Zoe")); // removed kids still count
        }

        [Fact]
        public void AccentFollowsThePhoneCountryUnlessChosen()
        {
            Play.Launch();
            AccountManager account = AccountManager.Instance;
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // With no accent chosen, the accent follows the region of the current culture: GB
                // gives 1, AU gives 3 and US gives 2.
                foreach ((string name, int accent) in new[] { ("en-GB", 1), ("en-AU", 3), ("en-US", 2) })
                {
                    CultureInfo.CurrentCulture = new CultureInfo(name);
                    // ClearCachedData drops cached culture data so that the new culture is read
                    // afresh.
                    CultureInfo.CurrentCulture.ClearCachedData();
                    Assert.Equal(accent, account.Accent);
                }
                // Choosing 1 overrides the culture, which is still en-US here and would otherwise
                // give 2, and writes useBritishAccent 1 to the saved user data.
                account.Accent = 1;
                Assert.Equal((1, 1), (account.Accent, FileManager.DeserializeData<UserData>(ConstantPath.PATH_USER_DATA).useBritishAccent));
            }
            finally
            {
                // The original culture is restored so that later tests see the phone's own.
                CultureInfo.CurrentCulture = culture;
                culture.ClearCachedData();
            }
            account.SetLanguage("fr");
            // The spot link joins the server host, a catalog path with the chosen language and
            // platform, and the app name.
            Assert.Equal(AppSettings.serverHost + "/embed/catalog/fr/android-hd/" + AppSettings.appName, account.GetLinkSpot());
        }

        [Fact]
        public void ResetFromTheSettingsClearsTheLevelsAndKeepsTheMasteries()
        {
            Play.Launch();
            KidState state = AccountManager.Instance.CurrentKid.state;
            // Progress is set in Colors and Shapes, and the Star mastery is raised once, before
            // the reset.
            state.InitGameStateModes();
            state.UpdateGameModeState(3, GameModes.Colors);
            state.UpdateGameModeState(2, GameModes.Shapes);
            state.IncrementShapeMastery(ShapeType.Star);

            Play.Do("tap Canvas/Home/ParentsButton");
            Play.Answer();
            Play.Run(2);
            Play.Do("tap Canvas/Dashboard/MainMenu/Bottom/Normal/SettingsButton");
            Play.Run(2);
            string reset = "Canvas/Dashboard/SpecificContent/Settings/ResetProgressButton";
            // The command's reply names the button, showing that the tap reached it.
            Assert.Contains("tapped " + reset, Play.Do("tap " + reset));

            Play.Relaunch();
            state = AccountManager.Instance.CurrentKid.state;
            // After a relaunch, current level and progress are 0 in all three modes, while the
            // Star mastery is still 1.
            Assert.All(new[] { GameModes.Colors, GameModes.Shapes, GameModes.Tunnel }, mode => Assert.Equal((0, 0), (state.GetCurrentLevel(mode), state.GetProgress(mode))));
            Assert.Equal(1, state.GetShapeMastery(ShapeType.Star));
        }

        [Fact]
        public void EventsNotSentAreKeptInTheRequestCaches()
        {
            Play.Launch();
            RequestManager.Instance.RequestEventLaunchGame(null); // no account yet: kept for the login
            // The request is stored as one task: the events URL, state 1, and a body that is the
            // task's json in UTF-8.
            Task stored = NonLoggedRequestManager.Instance.GetNonLoggedInKidRequest().tasks.Single();
            Assert.Equal((ConstantRequest.URL_API + "/events", 1, stored.json), (stored.url, stored.State(), Encoding.UTF8.GetString(stored.param)));

            AccountManager.Instance.user.token = "unknown"; // the server refuses it: kept to retry
            RequestManager.Instance.RequestEventLaunchGame(null);
            Play.RunUntil(() => CacheRequestManager.Instance.GetCacheRequests() != null, 30); // the first request of a run is slow to start
            // The single cached task is typed TASK_EVENTS.
            Assert.Equal(TypeTask.TASK_EVENTS, CacheRequestManager.Instance.GetCacheRequests().tasks.Single().TypeTask());

            // Erasing leaves both caches null, not empty.
            CacheRequestManager.Instance.EraseCacheRequest();
            NonLoggedRequestManager.Instance.EraseNonLoggedRequest();
            Assert.True(CacheRequestManager.Instance.GetCacheRequests() == null && NonLoggedRequestManager.Instance.GetNonLoggedInKidRequest() == null);
        }

        [Fact]
        public void XmlFilesAndStrings()
        {
            Play.Launch();
            string file = ConstantPath.PATH_CONTENT_MANIFEST;
            // A manifest with only the android hd fr entry is parsed, round-tripped through a
            // string and written to the manifest path.
            ContentManifestData data = FileManager.DeserializeDataFromString<ContentManifestData>("<ContentManifestData><android><hd><fr>"
                + "<ContentValueData><URL>http://127.0.0.1/fr.zip</URL><Version>3</Version></ContentValueData></fr></hd></android></ContentManifestData>");
            data = FileManager.DeserializeDataFromString<ContentManifestData>(FileManager.SerializeDataToString(data));
            FileManager.SerializeData(data, file);
            Assert.True(FileManager.IsCorrectXml(file));
            data = FileManager.DeserializeData<ContentManifestData>(file);
            // URL and version read back; the android normal and ios branches are absent from the
            // XML and stay null.
            Assert.Equal(("http://127.0.0.1/fr.zip", 3), (data.android.hd.fr[0].url, data.android.hd.fr[0].version));
            Assert.True(data.android.normal == null && data.ios == null);

            // Truncated XML fails the check and deserializes to null instead of throwing.
            File.WriteAllText(file, "<ContentManifestData><android>");
            Assert.False(FileManager.IsCorrectXml(file));
            Assert.Null(FileManager.DeserializeData<ContentManifestData>(file));
            // A missing file gives the same two results.
            File.Delete(file);
            Assert.False(FileManager.IsCorrectXml(file));
            Assert.Null(FileManager.DeserializeData<ContentManifestData>(file));
        }

        private static void Enter()
        {
            // Feeds DecodeJSON_requestEnter a reply with a token and a user, and asserts that it
            // returns true.
            Assert.True(DecodeJSON.DecodeJSON_requestEnter(null, "{\"token\":\"t\"}", "{\"user\":{\"email\":\"parent@example.com\"}}"));
        }
    }
}
