// Stand-in for UnityEngine.Rendering (Unity is not available here): the enums the game names.
namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		Null = 4,
		OpenGLCore = 17
	}
}
