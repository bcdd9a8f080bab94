// Stand-in for the CN Controls joystick base (not available here): touch input is not read, so its
// events fire only when the host calls OnControllerMoved / OnFingerLifted.
using System;
using UnityEngine;

public class CNAbstractController : MonoBehaviour
{
	public event Action<Vector3, CNAbstractController> ControllerMovedEvent;
	public event Action<CNAbstractController> FingerLiftedEvent;

	public void OnControllerMoved(Vector3 input)
	{
		if (ControllerMovedEvent != null) ControllerMovedEvent(input, this);
	}

	public void OnFingerLifted()
	{
		if (FingerLiftedEvent != null) FingerLiftedEvent(this);
	}
}
