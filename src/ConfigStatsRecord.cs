/// <summary>
/// HP and handling of one car; id is the car id, name the car's prefab name without suffix.
/// </summary>
public class ConfigStatsRecord
{
    public int id;
    public string name;
    public int maxHP;
    public float maxSpeed;
    public float maxSteerAngle;
    public float maxSteerAngleAtHighestSpeed;
    public float steerAngleAtHighestSpeed;
    public float engineTorque;
    public float antiRollForce;
    public float jumpForce;
}
