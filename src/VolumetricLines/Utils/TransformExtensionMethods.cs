/*
 * Averages a transform's world scale axes into one factor; a scale of (1, 2, 3) returns 2.
 */
using UnityEngine;
using VolumetricLines.Utils;

namespace VolumetricLines.Utils
{
	public static class TransformExtensionMethods
	{
		public static float GetGlobalUniformScaleForLineWidth(this Transform trans) {
			return  (trans.lossyScale.x+trans.lossyScale.y+trans.lossyScale.z)/3;
		}
		
	}
}
