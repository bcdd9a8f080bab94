/*
 * Finds the game's icons by name, one Resources folder per kind of icon (the names come from the
 * config tables, e.g. ConfigCharacterRecord.characterIcon).
 */
using UnityEngine;

public static class SpriteRepository
{
    /// <summary>
    /// Each folder path is relative to a Resources folder and ends in a slash, so a name is
    /// appended as it is: CharacterFolder plus "Hero01" loads "Sprites/Characters/Hero01".
    /// </summary>
    const string CharacterFolder = "Sprites/Characters/";
    const string CharClassesFolder = "Sprites/CharClasses/";
    const string MapFolder = "Sprites/Maps/";
    const string PassiveSkillFolder = "Sprites/PassiveSkills/";
    const string SpecialSkillFolder = "Sprites/SpecialSkills/";
    const string SupportSkillFolder = "Sprites/SupportSkills/";
    /// <summary>
    /// No two kinds of icon share a folder, so the same name can stand for different sprites under
    /// two getters.
    /// </summary>
    const string WeaponItemFolder = "Sprites/WeaponItems/";

    /// <summary>
    /// Every getter works the same way: nothing is cached here, each call goes to Resources.Load,
    /// and a name with no sprite at that path gives null.
    /// </summary>
    public static Sprite GetCharacterSprite(string name)
    {
        return Resources.Load<Sprite>(CharacterFolder + name);
    }

    public static Sprite GetCharClassesSprite(string name)
    {
        return Resources.Load<Sprite>(CharClassesFolder + name);
    }

    public static Sprite GetMapSprite(string name)
    {
        return Resources.Load<Sprite>(MapFolder + name);
    }

    public static Sprite GetPassiveSkillSprite(string name)
    {
        return Resources.Load<Sprite>(PassiveSkillFolder + name);
    }

    public static Sprite GetSpecialSkillSprite(string name)
    {
        return Resources.Load<Sprite>(SpecialSkillFolder + name);
    }

    public static Sprite GetSupportSkillSprite(string name)
    {
        return Resources.Load<Sprite>(SupportSkillFolder + name);
    }

    public static Sprite GetWeaponItemSprite(string name)
    {
        return Resources.Load<Sprite>(WeaponItemFolder + name);
    }
}
