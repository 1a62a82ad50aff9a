/*
 * Checks that SlotsPreferences keeps sound, rating and credits across restarts, for each user
 * separately and unreadable on disk. Restart points the engine's persistentDataPath at a temp
 * folder and drops the cached instance, so the next Instance read loads from that folder.
 * GuestSave builds the guest's save path the same way the per-user test builds alice's. The last
 * test runs a whole Session instead and loses and regains focus to check that the credits go
 * through saves.dat.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>Progress kept by SlotsPreferences, a new instance over the same folder being a restart.</summary>
public class ProgressTests
{
    /// <summary>
    /// The data path is set before Instance is read again, so the fresh instance loads from the
    /// given folder and not from the previous test's.
    /// </summary>
    static SlotsPreferences Restart(string data)
    {
        Application.persistentDataPath = data;
        Session.ForgetPreferences();
        return SlotsPreferences.Instance;
    }

    /// <summary>
    /// The save's file name is hash256 applied twice to the user key.
    /// </summary>
    static string GuestSave(string data) { return Path.Combine(data, SlotsSecurity.hash256(SlotsSecurity.hash256(SlotsPreferences.GUEST_KEY))); }

    [Fact]
    public void SoundAndRatingSurviveARestartEncrypted()
    {
        string data = Directory.CreateTempSubdirectory("prefs").FullName;
        Restart(data).Sound = 0;
        SlotsPreferences.Instance.RateApp = true;
        Assert.Equal(0, Restart(data).Sound);
        Assert.True(SlotsPreferences.Instance.RateApp);
        // Latin1 maps every byte to exactly one char, so a key name stored as plain text would
        // show up in this string.
        string save = Encoding.Latin1.GetString(File.ReadAllBytes(GuestSave(data)));
        Assert.DoesNotContain("credits", save);
        Assert.DoesNotContain("UserInfo", save);
    }

    [Fact]
    public void DamagedSaveFallsBackToTheDefaults()
    {
        string data = Directory.CreateTempSubdirectory("prefs").FullName;
        Restart(data).Sound = 0;
        // Text that is not a valid save makes the next load fall back to the defaults: sound 1 and
        // 1000 credits.
        File.WriteAllText(GuestSave(data), "not a save file at all");
        Assert.Equal(1, Restart(data).Sound);
        Assert.Equal(1000, SlotsPreferences.Instance.Credits);
    }

    [Fact]
    public void EachUserHasAFileOfTheirOwn()
    {
        string data = Directory.CreateTempSubdirectory("prefs").FullName;
        Restart(data).switchUser("alice");
        SlotsPreferences.Instance.Sound = 0;
        // Switching back to the guest loads the guest's own file, which still has the default
        // sound.
        SlotsPreferences.Instance.switchUser(SlotsPreferences.GUEST_KEY);
        Assert.Equal(1, SlotsPreferences.Instance.Sound);
        SlotsPreferences.Instance.switchUser("alice");
        Assert.Equal(0, SlotsPreferences.Instance.Sound);
        Assert.True(File.Exists(Path.Combine(data, SlotsSecurity.hash256(SlotsSecurity.hash256("alice")))));
        Assert.Equal(0, Restart(data).Sound);
        // A user with no file yet starts from the defaults.
        SlotsPreferences.Instance.switchUser("bob");
        Assert.Equal(1, SlotsPreferences.Instance.Sound);
    }

    [Fact]
    public void FocusLossWritesTheCreditsToSavesDatWhichTheNextStartReads()
    {
        string data;
        using (var s = new Session())
        {
            SlotsPreferences.Instance.Credits = 1234;
            string saves = Path.Combine(s.Data, "ExampleSlots", "saves.dat");
            // Deleting saves.dat first shows that the focus loss writes it, not the session start.
            File.Delete(saves);
            s.Run("focus off");
            Assert.True(File.Exists(saves));
            SlotsPreferences.Instance.Credits = 10;
            s.Run("focus on");
            Assert.Equal(1234, Session.Credits);
            // Credits are set to 10 again before Keep, so the 1234 shown after the restart cannot
            // be this value.
            SlotsPreferences.Instance.Credits = 10;
            data = s.Keep();
        }
        using (var s = new Session(data: data))
            Assert.Contains("credits: 1234", s.Run("look"));
    }
}
