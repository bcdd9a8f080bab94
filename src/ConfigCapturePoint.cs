/// <summary>
/// Groups the three float timings that configure a capture point.
/// </summary>
public struct ConfigCapturePoint
{
    public float timeRequireCapture;
    public float timeStopCaptured;
    public float timeCountUp;
}
