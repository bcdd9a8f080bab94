/// <summary>
/// Balance of one car's special skill, keyed by the name of the special skill object.
/// </summary>
public class ConfigSpecialSkillRecord
{
    public string name;
    public int maxStack;
    public float timeUseCoolDown;
    public float timeStackCoolDown;
    public float speed;
    public int kineticDamage;
    public int burningDamage;
    public int explosiveDamage;
    public int powerImpact;
    public float radiusImpact;
    public float upwardsModifier;
    public float durationEffect;
    public float slowPercent;
    public float timeDestroy;
}
