/// <summary>
/// A team start point sent to clients through MainGameObserver's synced lists: a world position and
/// Euler rotation, as six floats.
/// </summary>
public struct CustomNetworkStartPos
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;

    public CustomNetworkStartPos(float px, float py, float pz, float rx, float ry, float rz)
    {
        posX = px;
        posY = py;
        posZ = pz;
        rotX = rx;
        rotY = ry;
        rotZ = rz;
    }
}
