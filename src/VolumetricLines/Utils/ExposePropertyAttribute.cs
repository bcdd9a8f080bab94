/*
 * Attribute with no data, allowed only on properties, for code that searches for it.
 */
using UnityEngine;

namespace VolumetricLines.Utils
{
	[System.AttributeUsage(System.AttributeTargets.Property)]
	public class ExposePropertyAttribute : System.Attribute { }
}
