/*
 * Applies chip bonuses to one car, built for either an offline PlayerController or a network
 * PlayerControllerNetwork and caching its CarProperties. Apply splits the chip's
 * semicolon-separated attribute ids and the chosen level's values and pairs them by position.
 * ApplyAttribute then looks up each id, maps the record's name to ChipAttribute and dispatches to
 * one handler. Most handlers read the value as a percentage and add value/100 to a fraction field,
 * while max HP and skill stacks take whole numbers. Every bonus adds to what is already there, so
 * applying the same chip twice counts it twice.
 */
using System;
using UnityEngine;

public class ChipHandler
{
    /// <summary>
    /// One of these is set, by whichever constructor ran; the other stays null, and handlers that
    /// differ between offline and network players test them.
    /// </summary>
    private PlayerController pOffline;
    private PlayerControllerNetwork pOnline;
    /// <summary>
    /// Taken from the player at construction; every handler writes its bonus here.
    /// </summary>
    CarProperties carProps;

    public ChipHandler(PlayerController _pOffline)
    {
        pOffline = _pOffline;
        carProps = pOffline.carProps;
    }

    public ChipHandler(PlayerControllerNetwork _pOnline)
    {
        pOnline = _pOnline;
        carProps = pOnline.carProps;
    }

    /// <summary>
    /// level 1, 2 or 3 picks value1, value2 or value3.
    /// </summary>
    public void Apply(ConfigChipRecord data, int level)
    {
        // e.g. idAttribute "4;9" with value2 "10;2" at level 2 applies "10" to attribute 4 and "2"
        // to attribute 9.
        string[] attribute = data.idAttribute.Split(';');
        string[] value = null;
        if (level == 1)
        {
            value = data.value1.Split(';');
        }
        else if(level == 2)
        {
            value = data.value2.Split(';');
        }
        else if (level == 3)
        {
            value = data.value3.Split(';');
        }

        // If the counts differ, no attribute is applied and the chip id is logged as an error.
        if (attribute.Length == value.Length)
        {
            for (int i = 0; i < attribute.Length; i++)
            {
                int attributeID = 0;
                // An id that fails to parse stays 0 and is skipped like id 0; empty values are
                // skipped too.
                int.TryParse(attribute[i], out attributeID);
                string oneValue = value[i];
                if (attributeID != 0 && oneValue != string.Empty)
                    ApplyAttribute(attributeID, oneValue);
            }
        }
        else
        {
            Debug.LogError("Something wrong in ConfigChip id = " + data.id);
        }
    }

    public void ApplyAttribute(int _idAttribute, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // Ids with no attribute record are skipped.
            ConfigChipAttributeRecord attributeData = SGConfigManager.configChipAttribute.GetChipByID(_idAttribute);
            if (attributeData != null)
            {
                // The record's name is mapped to the enum with None passed as the fallback, and
                // None does nothing.
                ChipAttribute typeAttribute = Utils.ToEnum<ChipAttribute>(attributeData.name,ChipAttribute.None);
                if (typeAttribute != ChipAttribute.None)
                {
                    switch (typeAttribute)
                    {
                        case ChipAttribute.MaxHP:
                            {
                                AddMaxHP(value);
                            }
                            break;
                        case ChipAttribute.ReduceMachineDamage:
                            {
                                AddMachineDamageReduction(value);
                            }
                            break;
                        case ChipAttribute.ReducePowerDamage:
                            {
                                AddPowerDamageReduction(value);
                            }
                            break;
                        case ChipAttribute.ReduceBadEffect:
                            {
                                AddDurationBadEffect(value);
                            }
                            break;
                        case ChipAttribute.AddHomingDamage:
                            {
                                AddHomingDamage(value);
                            }
                            break;
                        case ChipAttribute.AddMachineDamage:
                            {
                                AddMachineDamage(value);
                            }
                            break;
                        case ChipAttribute.AddGrenadeDamage:
                            {
                                AddGrenadeDamage(value);
                            }
                            break;
                        case ChipAttribute.AddPowerSpeed:
                            {
                                AddPowerMissileSpeed(value);
                            }
                            break;
                        case ChipAttribute.AddStackSpecialSkill:
                            {
                                AddStackSpecialSkill(value);
                            }
                            break;
                        case ChipAttribute.AddDamageSpecialSkill:
                            {
                                AddDamageSpecialSkill(value);
                            }
                            break;
                        case ChipAttribute.AddCooldownTimeSpecialSkill:
                            {
                                AddCooldownTimeSpecialSkill(value);
                            }
                            break;
                        case ChipAttribute.AddAOEShockWave:
                            {
                                AddAOEShockWave(value);
                            }
                            break;
                        case ChipAttribute.AddFlamethrowerDuration:
                            {
                                AddFlamethrowerDuration(value);
                            }
                            break;
                        case ChipAttribute.AddSpeedSpiderMine:
                            {
                                AddSpeedSpiderMine(value);
                            }
                            break;
                        case ChipAttribute.AddBusMissileDamage:
                            {
                                AddBusMissileDamage(value);
                            }
                            break;
                        case ChipAttribute.AddTeslaStunDuration:
                            {
                                AddTeslaStunDuration(value);
                            }
                            break;
                        case ChipAttribute.AddInvisibleDuration:
                            {
                                AddInvisibleDuration(value);
                            }
                            break;
                        case ChipAttribute.AddGuiltyDuration:
                            {
                                AddGuiltyDuration(value);
                            }
                            break;
                        case ChipAttribute.AddFreezeIceSphereDuration:
                            {
                                AddFreezeIceSphereDuration(value);
                            }
                            break;
                        case ChipAttribute.AddHPAbsorb:
                            {
                                AddHPAbsorb(value);
                            }
                            break;
                        case ChipAttribute.AddDeathRayDuration:
                            {
                                AddDeathRayDuration(value);
                            }
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Max HP takes whole points, not a percent: "30" adds 30; text that does not parse as a short
    /// gives 0 and is ignored.
    /// </summary>
    void AddMaxHP(string value)
    {
        short hp = 0;
        short.TryParse(value, out hp);
        if (hp != 0)
        {
            if (pOffline != null)
            {
                pOffline.maxHP += hp;
            }
            else if (pOnline != null)
            {
                // Network players get the bonus through NetworkmaxHP.
                pOnline.NetworkmaxHP += hp;
            }
        }
    }
    /// <summary>
    /// Percent handlers: "12" adds 0.12, and two chips of 10 add up to 0.2; negative values lower
    /// the total.
    /// </summary>
    void AddMachineDamageReduction(string value)
    {
        float reduction = 0;
        float.TryParse(value, out reduction);
        if (reduction != 0)
        {
            carProps.machineDmgReduction += reduction / 100f;
        }
    }
    void AddPowerDamageReduction(string value)
    {
        float reduction = 0;
        float.TryParse(value, out reduction);
        if (reduction != 0)
        {
            carProps.powerDmgReduction += reduction / 100f;
        }
    }
    /// <summary>
    /// The bonus here goes to carProps.statusDuration.
    /// </summary>
    void AddDurationBadEffect(string value)
    {
        float reduction = 0;
        float.TryParse(value, out reduction);
        if (reduction != 0)
        {
            carProps.statusDuration += reduction / 100f;
        }
    }
    void AddHomingDamage(string value)
    {
        float extra = 0;
        float.TryParse(value, out extra);
        if (extra != 0)
        {
            carProps.gunner.extraHomingDamage += extra / 100f;
        }
    }
    /// <summary>
    /// Besides raising the shared fraction, it recomputes each machine or particle gun's bullet
    /// damage from its original damage times one plus the total, so chips add up rather than
    /// compound: origin 40 with two chips of 10 gives 48, and 33 × 1.1 = 36.3 truncates to 36.
    /// </summary>
    void AddMachineDamage(string value)
    {
        float extra = 0;
        float.TryParse(value, out extra);
        if (extra != 0)
        {
            carProps.gunner.extraMachineDamage += extra / 100f;

            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                BaseGun gun = carProps.gunner.mainGuns[i];
                if (gun is MachineGun)
                {
                    gun.bullet.kineticDamage = (short)(((MachineGun)gun).originDmgMachine *
                            (1 + carProps.gunner.extraMachineDamage));
                }
                else if (gun is ParticleGun)
                {
                    gun.bullet.kineticDamage = (short)(((ParticleGun)gun).originDmgMachine *
                            (1 + carProps.gunner.extraMachineDamage));
                }
            }
        }
    }
    void AddGrenadeDamage(string value)
    {
        float extra = 0;
        float.TryParse(value, out extra);
        if (extra != 0)
        {
            carProps.gunner.extraGrenadeDamage += extra / 100f;
        }
    }
    void AddPowerMissileSpeed(string value)
    {
        float extra = 0;
        float.TryParse(value, out extra);
        if (extra != 0)
        {
            carProps.gunner.extraPowerMissileSpeed += extra / 100f;
        }
    }
    /// <summary>
    /// True only for an exact runtime type match, so subclasses do not count; a missing special
    /// skill gives false.
    /// </summary>
    bool CheckTypeSpecialSkill(Type t)
    {
        if (carProps.gunner.specialSkill != null && t == carProps.gunner.specialSkill.GetType())
            return true;
        return false;
    }
    /// <summary>
    /// Compares against the passive skill type recorded in carProps.
    /// </summary>
    bool CheckTypePassiveSkill(PassiveSkills t)
    {
        if (t == carProps.typePassiveSkill)
            return true;
        return false;
    }
    /// <summary>
    /// Adds whole stacks, not a percentage; the value must parse as a byte (0 to 255) or it is
    /// ignored.
    /// </summary>
    void AddStackSpecialSkill(string value)
    {
        byte stack = 0;
        byte.TryParse(value, out stack);
        if (stack != 0)
        {
            carProps.gunner.specialSkill.maxStack += stack;
        }
    }
    /// <summary>
    /// These two apply to any special skill type, unlike the handlers after them.
    /// </summary>
    void AddDamageSpecialSkill(string value)
    {
        float extra = 0;
        float.TryParse(value, out extra);
        if (extra != 0)
        {
            carProps.gunner.specialSkill.commonExtraDamage += extra / 100f;
        }
    }
    void AddCooldownTimeSpecialSkill(string value)
    {
        float extra = 0;
        float.TryParse(value, out extra);
        if (extra != 0)
        {
            carProps.gunner.specialSkill.commonExtraUseCooldown += extra / 100f;
        }
    }
    /// <summary>
    /// This and the handlers below act only when the special skill is exactly the named type;
    /// otherwise the value is ignored.
    /// </summary>
    void AddAOEShockWave(string value)
    {
        if (CheckTypeSpecialSkill(typeof(BigFootSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((BigFootSpecialSkill)carProps.gunner.specialSkill).extraRangeAOEPercent += extra / 100f;
            }
        }
    }
    void AddFlamethrowerDuration(string value)
    {
        if (CheckTypeSpecialSkill(typeof(FerrariSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((FerrariSpecialSkill)carProps.gunner.specialSkill).extraDuration += extra / 100f;
            }
        }
    }
    void AddSpeedSpiderMine(string value)
    {
        if (CheckTypeSpecialSkill(typeof(HummerSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((HummerSpecialSkill)carProps.gunner.specialSkill).extraSpeed += extra / 100f;
            }
        }
    }
    void AddBusMissileDamage(string value)
    {
        if (CheckTypeSpecialSkill(typeof(BusSpecialGun)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((BusSpecialGun)carProps.gunner.specialSkill).extraDamage += extra / 100f;
            }
        }
    }
    void AddTeslaStunDuration(string value)
    {
        if (CheckTypeSpecialSkill(typeof(TeslaSpecialGun)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((TeslaSpecialGun)carProps.gunner.specialSkill).extraStunDuration += extra / 100f;
            }
        }
    }
    void AddInvisibleDuration(string value)
    {
        if (CheckTypeSpecialSkill(typeof(AssassinSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((AssassinSpecialSkill)carProps.gunner.specialSkill).extraDuration += extra / 100f;
            }
        }
    }
    void AddGuiltyDuration(string value)
    {
        if (CheckTypeSpecialSkill(typeof(PoliceSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((PoliceSpecialSkill)carProps.gunner.specialSkill).extraDuration += extra / 100f;
            }
        }
    }
    void AddFreezeIceSphereDuration(string value)
    {
        if (CheckTypeSpecialSkill(typeof(IceCreamSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((IceCreamSpecialSkill)carProps.gunner.specialSkill).extraDuration += extra / 100f;
            }
        }
    }
    /// <summary>
    /// Requires the ambulance passive skill, and then applies only to an offline player or a
    /// network player's non-server copy, so the server's copy of a network player gets no absorb
    /// bonus.
    /// </summary>
    void AddHPAbsorb(string value)
    {
        if (CheckTypePassiveSkill(PassiveSkills.AmbulancePassiveSkill))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                if ((pOnline != null && pOnline.isServer == false) || pOffline != null)
                {
                    ((AmbulancePassiveSkill)carProps.skillManager.passiveSkill).hpAbsorb += extra / 100f;
                }
            }
        }
    }
    void AddDeathRayDuration(string value)
    {
        if (CheckTypeSpecialSkill(typeof(MotorSpecialSkill)))
        {
            float extra = 0;
            float.TryParse(value, out extra);
            if (extra != 0)
            {
                ((MotorSpecialSkill)carProps.gunner.specialSkill).extraDuration += extra / 100f;
            }
        }
    }
}
