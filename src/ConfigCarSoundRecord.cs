/// <summary>
/// One record of the car sound table, tied to a car by idCar.
/// </summary>
public class ConfigCarSoundRecord
{
    public int idCar;
}
