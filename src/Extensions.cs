/*
 * Vector helpers for camera-relative movement. Parameters are struct copies, so onlyXZ leaves the
 * caller's vector unchanged.
 */
using UnityEngine;

public static class Extensions
{
	public static Vector3 onlyXZ(this Vector3 vector3)
	{
		vector3.y = 0;
		return vector3;
	}

	public static bool isZero(this Vector3 vector3)
	{
		return vector3.sqrMagnitude < 0.0000000001f;
	}

	public static Vector3 clamped(this Vector3 vector3, out float magnitude)
	{
		magnitude = vector3.magnitude;
		return magnitude > 1 ? vector3 / magnitude : vector3;
	}

	public static Vector3 relativeTo(
		this Vector3 vector3, Transform target, bool onlyXZ = true)
	{
		// Flattening the forward vector ignores camera pitch, so input stays horizontal.
		var forward = onlyXZ ? target.forward.onlyXZ() : target.forward;
		return Quaternion.LookRotation(forward) * vector3;
	}
}
