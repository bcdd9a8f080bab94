// Stand-in for the iTween package (not available here): Hash builds the argument table; ValueTo
// adds an iTween component to the target that moves a number from "from" to "to" over "time"
// seconds (linear) and each frame sends the value to the "onupdate" method of that object by name
// (an int when "from" is an int), then "oncomplete"; MoveTo puts the object at "position" at once.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	private Hashtable args;
	private float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		target.transform.position = (Vector3)args["position"];
	}

	void Update()
	{
		float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		elapsed += Time.deltaTime;
		float p = time <= 0f || elapsed >= time - 1E-4f ? 1f : elapsed / time;
		float v = Mathf.Lerp(Convert.ToSingle(args["from"]), Convert.ToSingle(args["to"]), p);
		object value = args["from"] is int ? (object)Mathf.RoundToInt(v) : v;
		if (args["onupdate"] is string onUpdate) gameObject.SendMessage(onUpdate, value);
		if (p < 1f) return;
		Destroy(this);
		if (args["oncomplete"] is string onComplete) gameObject.SendMessage(onComplete, args["oncompleteparams"]);
	}
}
