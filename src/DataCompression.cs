/*
 * Packs a quaternion into a byte index plus three shorts using the smallest-three method. The
 * component with the largest magnitude is dropped and the other three are scaled by 30000. The
 * reader rebuilds the dropped component from the unit-length rule. Indices 0 to 3 mean a packed
 * rotation. Indices 4 to 7 mean the rotation is a single axis component of magnitude 1.
 */
using UnityEngine;

public static class DataCompression
{
	//------------------------------------------------------------------
	#region SNAPSHOT COMPRESSION

	private const float FLOAT_PRECISION_MULT = 30000f;

	//compress the quaternion into its smallest 3 values and return the result as a CompressedRotation
	public static CompressedRotation WriteCompressedRotation(Quaternion rotation)
	{
		CompressedRotation compressedRot = new CompressedRotation();

		compressedRot.maxIndex = 0;
		// Both are updated together so that sign belongs to the component with the largest
		// magnitude. Because of the strict comparison, ties keep the lowest index in the order x,
		// y, z, w.
		float maxVal = float.MinValue;
		float sign = 1;

		//determine the index sorting by the largest value in the array
		for (int i = 0; i < 4; i++)
		{
			float value = rotation[i];					//preserve the value
			float absValue = Mathf.Abs(rotation[i]);

			//find the max value
			if (absValue > maxVal)
			{
				sign = (value < 0) ? -1 : 1;
				compressedRot.maxIndex = (byte)i;
				maxVal = absValue;
			}
		}

		//don't compress data that will actually take up more space than it should
		if (Mathf.Approximately(maxVal, 1f))
		{
			// One component is ±1, so the others are near zero. Only the index is sent, and the
			// reader sets that component to +1. Identity (0, 0, 0, 1) gives maxIndex 7.
			compressedRot.maxIndex += 4;
			return compressedRot;
		}

		compressedRot.a = 0;
		compressedRot.b = 0;
		compressedRot.c = 0;

		//calculate the smallest 3 based on the max axis
		if (compressedRot.maxIndex == 0)
		{
			// Multiplying by sign makes the dropped component positive, which is allowed because q
			// and -q are the same rotation. That is why the reader's positive square root is
			// correct. The kept components have magnitude at most about 0.707, so their scaled
			// values stay under about 21213 and fit in a short.
			compressedRot.a = (short)(rotation.y * sign * FLOAT_PRECISION_MULT);
			compressedRot.b = (short)(rotation.z * sign * FLOAT_PRECISION_MULT);
			compressedRot.c = (short)(rotation.w * sign * FLOAT_PRECISION_MULT);
		}
		else if (compressedRot.maxIndex == 1)
		{
			compressedRot.a = (short)(rotation.x * sign * FLOAT_PRECISION_MULT);
			compressedRot.b = (short)(rotation.z * sign * FLOAT_PRECISION_MULT);
			compressedRot.c = (short)(rotation.w * sign * FLOAT_PRECISION_MULT);
		}
		else if (compressedRot.maxIndex == 2)
		{
			compressedRot.a = (short)(rotation.x * sign * FLOAT_PRECISION_MULT);
			compressedRot.b = (short)(rotation.y * sign * FLOAT_PRECISION_MULT);
			compressedRot.c = (short)(rotation.w * sign * FLOAT_PRECISION_MULT);
		}
		else
		{
			compressedRot.a = (short)(rotation.x * sign * FLOAT_PRECISION_MULT);
			compressedRot.b = (short)(rotation.y * sign * FLOAT_PRECISION_MULT);
			compressedRot.c = (short)(rotation.z * sign * FLOAT_PRECISION_MULT);
		}
		return compressedRot;
	}

	//reorders the data to fit the original quaternion and returns the rotation
	public static Quaternion ReadCompressedRotation(CompressedRotation compressedRot)
	{
		//if this is true, then there was no compression due to lack of space
		if (compressedRot.maxIndex >= 4 && compressedRot.maxIndex <= 7)
		{
			float qx = (compressedRot.maxIndex == 4) ? 1 : 0;
			float qy = (compressedRot.maxIndex == 5) ? 1 : 0;
			float qz = (compressedRot.maxIndex == 6) ? 1 : 0;
			float qw = (compressedRot.maxIndex == 7) ? 1 : 0;
			return new Quaternion(qx, qy, qz, qw);
		}

		//float recovery
		float fa = (compressedRot.a / FLOAT_PRECISION_MULT);
		// Dividing by the same multiplier restores each kept component to within about 1/30000 of
		// its value.
		float fb = (compressedRot.b / FLOAT_PRECISION_MULT);
		float fc = (compressedRot.c / FLOAT_PRECISION_MULT);

		//attempt to reconstruct the numbers based on the sent index of being the maximum axis
		float fd = Mathf.Sqrt(1f - (fa * fa + fb * fb + fc * fc));

		//return the data using the proper indices
		if (compressedRot.maxIndex == 0)
		{
			// The dropped value fd is sqrt(1 - a² - b² - c²), placed back at maxIndex. For
			// example, with a = b = 0 and c = 0.6, fd is 0.8.
			return new Quaternion(fd, fa, fb, fc);
		}
		else if (compressedRot.maxIndex == 1)
		{
			return new Quaternion(fa, fd, fb, fc);
		}
		else if (compressedRot.maxIndex == 2)
		{
			return new Quaternion(fa, fb, fd, fc);
		}
		else
		{
			return new Quaternion(fa, fb, fc, fd);
		}
	}
	#endregion
}
