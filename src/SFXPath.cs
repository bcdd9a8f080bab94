/*
 * Resources paths of the game's sound clips. Paths lists the general sounds (crash, drift,
 * explosion) and then the voice lines of each car; GetVoicePathList(carId) gives the indexes into
 * Paths of that car's voice lines in the order callers use them: 0 select/spawn, 1 special skill,
 * 2 kill/victory, 3 death/defeat, 4 extra line (a second spawn line; the Assassin's skill line).
 */
using System.Collections.Generic;
using UnityEngine;

public static class SFXPath
{
    /// <summary>Voice folders by car id (ids 0-9, the order of PassiveSkills).</summary>
    static readonly string[] VoiceCars = { "Van", "Ferrari", "Hummer", "Bigfoot", "Tesla", "Assassin", "Police", "Ambulance", "Motor", "IceCream" };
    static readonly string[] VoiceLines = { "Select", "Skill", "Kill", "Defeat", "Extra" };

    static readonly Dictionary<SFX_General, string[]> GeneralClips = new Dictionary<SFX_General, string[]>
    {
        { SFX_General.Crash, new string[] { "Audio/SFX/Crash/Crash_01", "Audio/SFX/Crash/Crash_02" } },
        { SFX_General.Drift, new string[] { "Audio/SFX/Drift/Drift_01" } },
        { SFX_General.Explode, new string[] { "Audio/SFX/Explosion/Explosion_01", "Audio/SFX/Explosion/Explosion_02" } },
    };

    /// <summary>Index in Paths of the first voice line (car 0, line 0).</summary>
    static int firstVoiceIndex;

    public static readonly string[] Paths = BuildPaths();

    static string[] BuildPaths()
    {
        List<string> paths = new List<string>();
        foreach (KeyValuePair<SFX_General, string[]> clips in GeneralClips)
        {
            paths.AddRange(clips.Value);
        }
        firstVoiceIndex = paths.Count;
        for (int car = 0; car < VoiceCars.Length; car++)
        {
            for (int line = 0; line < VoiceLines.Length; line++)
            {
                paths.Add("Audio/Voice/" + VoiceCars[car] + "/" + VoiceCars[car] + "_" + VoiceLines[line]);
            }
        }
        return paths.ToArray();
    }

    /// <summary>
    /// Indexes into Paths of the car's voice lines; empty for an unknown car id.
    /// </summary>
    public static int[] GetVoicePathList(int idCar)
    {
        if (idCar < 0 || idCar >= VoiceCars.Length)
        {
            return new int[0];
        }
        int[] indexes = new int[VoiceLines.Length];
        for (int line = 0; line < indexes.Length; line++)
        {
            indexes[line] = firstVoiceIndex + idCar * VoiceLines.Length + line;
        }
        return indexes;
    }

    /// <summary>One of the clips of that kind, picked at random.</summary>
    public static string GetRandomClipPath(SFX_General type)
    {
        string[] clips = GeneralClips[type];
        return clips[Random.Range(0, clips.Length)];
    }
}
