/*
 * Checks how EntrainmentScript and User are built from WFM text and from back-end rows, how Global
 * looks scripts up, and the SavedScripts.wavesfm cache. WFM text gives a length in seconds on the
 * first line, then time,frequency keyframes. These become a FrequencyMap with one entry per
 * second, interpolated linearly between keyframes. Back-end rows are string dictionaries keyed by
 * typed prefixes (i_, s_, b_, d_, f_). Global holds the script array that its lookups and its
 * cache serialization share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class ScriptTests
{
    /// <summary>
    /// Returns a complete script row; tests remove or overwrite fields to test failure cases.
    /// Length is given in seconds, so 900 is 15 minutes.
    /// </summary>
    static Dictionary<string, string> Row(int id, string name, string category, int seconds)
    {
        return new Dictionary<string, string>
        {
            { "i_id", id.ToString() }, { "s_name", name }, { "s_hr_name", name }, { "b_req_premium", "1" },
            { "s_category", category }, { "i_order_in_category", "1" }, { "i_length", seconds.ToString() },
            { "i_no_keyframes", "2" }, { "s_audio_url", name + ".bundle" }, { "s_local_audio_url", "Audio/" + name + ".bundle" },
            { "i_audio_size", "5000000" }, { "i_audio_pieces", "1" }, { "s_kaleidoscope_json", "{}" },
            { "d_modified", "2019-03-01 12:00:00" }, { "d_created", "2019-01-15 09:30:00" },
        };
    }

    [Fact]
    public void WfmTextBecomesAFrequencyMapReadBetweenAndPastTheKeyframes()
    {
        var script = new EntrainmentScript("6,meta\n0,10\n4,2\n");

        Assert.Equal(6f, script.Length);
        // Keyframes (0,10) and (4,2) fall by 2 each second up to second 4. After the last keyframe
        // the map holds 2 until Length 6.
        Assert.Equal(new[] { 10f, 8f, 6f, 4f, 2f, 2f }, script.FrequencyMap);
        // At 2.25 s the value lies between map[2] = 6 and map[3] = 4, so 6 + 0.25·(4−6) = 5.5.
        // Past the end, the value stays at the last entry.
        Assert.Equal(5.5f, script.GetFrequencyAtTime(2.25f), 3);
        Assert.Equal(2f, script.GetFrequencyAtTime(100f));
    }

    [Fact]
    public void WfmTextWithABadLineOrOneKeyframeGivesAZeroMap()
    {
        // A keyframe line that does not parse, or only one keyframe, leaves an all-zero map that
        // is still Length entries long.
        Assert.Equal(new float[4], new EntrainmentScript("4\n0,10\nx,2\n").FrequencyMap);
        Assert.Equal(new float[4], new EntrainmentScript("4\n0,10\n").FrequencyMap);
    }

    [Fact]
    public void BackEndKeyframesNeedAtLeastTwoRows()
    {
        var script = new EntrainmentScript(Row(1, "relax_15", "relax", 900));

        Assert.False(script.AddKeyframes(new[] { new Dictionary<string, string> { { "f_time", "0" }, { "f_frequency", "12" } } }));
        // A single keyframe row is rejected and the map stays empty, unlike the WFM path, which
        // zero-fills it.
        Assert.Empty(script.FrequencyMap);
    }

    [Fact]
    public void BackEndRowsFillScriptsAndUsersThroughDBHelper()
    {
        var script = new EntrainmentScript(Row(2, "relax_30", "relax", 1800));
        var user = new User(new Dictionary<string, string>
        {
            { "i_id", "7" }, { "s_email", "a@mail.example" }, { "b_is_fb", "0" }, { "b_is_premium", "1" },
            { "d_modified", "2019-03-01 12:00:00" }, { "d_created", "2019-01-15 09:30:00" },
        });

        Assert.Equal(2, script.id);
        Assert.True(script.req_premium);
        Assert.Equal(1800f, script.Length);
        Assert.Equal("Audio/relax_30.bundle", script.local_audio_url);
        // The d_ timestamp strings come back as long second counts.
        Assert.Equal(1551441600L, script.modified);
        Assert.Equal(7, user.id);
        Assert.Equal(1, user.is_premium);
        Assert.Equal(1547544600L, user.created);
    }

    [Fact]
    public void ARowWithAFieldMissingStopsTheParse()
    {
        Dictionary<string, string> row = Row(2, "relax_30", "relax", 1800);
        row.Remove("i_length");
        row["d_created"] = "yesterday";

        var script = new EntrainmentScript(row);
        var user = new User(row);

        // Once i_length is missing, later fields also keep their defaults: Length 0, an empty map
        // and a null audio_url. An unreadable d_created leaves User.created at 0.
        Assert.Equal(0f, script.Length);
        Assert.Empty(script.FrequencyMap);
        Assert.Null(script.audio_url);
        Assert.Equal(0L, user.created);
    }

    [Fact]
    public void GlobalFindsScriptsByIdNameAndCategoryWithLengthInMinutes()
    {
        Global.Scripts = new[] { new EntrainmentScript(Row(1, "relax_15", "relax", 900)), new EntrainmentScript(Row(8, "sleep_30", "sleep", 1800)) };

        Assert.Equal("sleep_30", Global.GetEntrainmentScriptByID(8).name);
        Assert.Null(Global.GetEntrainmentScriptByID(3));
        Assert.Equal(8, Global.GetEntrainmentScriptByName("sleep_30").id);
        // Name lookup is case-sensitive. GetSingleScript matches the category regardless of case
        // and compares the length in minutes, so 1800 s counts as 30.
        Assert.Null(Global.GetEntrainmentScriptByName("Sleep_30"));
        Assert.Equal(8, Global.GetSingleScript("Sleep", 30).id);
        Assert.Null(Global.GetSingleScript("sleep", 15));
    }

    [Fact]
    public void ScriptsSurviveTheCacheFileAndForeignTypesAreRefused()
    {
        // The cache file goes into a new temporary directory, which is deleted at the end.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        var script = new EntrainmentScript(Row(1, "relax_15", "relax", 900));
        script.AddKeyframes(new[] { new Dictionary<string, string> { { "f_time", "0" }, { "f_frequency", "12" } }, new Dictionary<string, string> { { "f_time", "900" }, { "f_frequency", "8" } } });
        Global.Scripts = new[] { script };

        Assert.True(Global.SerializeScripts());
        Global.Scripts = null;
        EntrainmentScript[] saved = Global.DeserializeScripts(out bool success);

        Assert.True(success);
        Assert.Equal("relax_15", saved[0].name);
        Assert.Equal(script.FrequencyMap, saved[0].FrequencyMap);

        using (FileStream file = File.Create(Application.persistentDataPath + "/SavedScripts.wavesfm"))
        {
#pragma warning disable SYSLIB0011
            // Writing a StringBuilder under the cache file name checks that deserialization
            // returns null and reports failure when the stored type is not the script array.
            new BinaryFormatter().Serialize(file, new System.Text.StringBuilder("not a script"));
#pragma warning restore SYSLIB0011
        }
        Assert.Null(Global.DeserializeScripts(out success));
        Assert.False(success);
        Directory.Delete(Application.persistentDataPath, true);
    }
}
