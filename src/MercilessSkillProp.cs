/*
 * Holds a float value and a float health threshold, set together by the constructor.
 */
using UnityEngine;

public struct MercilessSkillProp{
    public float value;
    public float belowHPCondition;

    public MercilessSkillProp(float _value, float _belowHPCondition)
    {
        value = _value;
        belowHPCondition = _belowHPCondition;
    }
}
