using UnityEngine;

/// <summary>
/// In-air tuning and the landing prediction that rights the car before it lands.
/// </summary>
[System.Serializable]
public class Stunting
{
	public float griplessTurnAccel = 300f;
	public float turnFriction = 2f;
	public float correctionSpeed = 2f;
	public float correctionAccel = 2f;
	public bool onlyTiltCorrection = false;
	public int predictionFramesPerTrace = 10;

	[System.NonSerialized] public bool resetMode;
	[System.NonSerialized] public bool predicted;
	[System.NonSerialized] public float inAirSmoothMultiplier;
	[System.NonSerialized] public Vector3 predictedNormal;
	[System.NonSerialized] public Vector3 lastPredictedPos;
	[System.NonSerialized] public Vector3 lastPredictedVel;
}
