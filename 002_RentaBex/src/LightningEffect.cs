/*
 * Drives a LineRenderer beam between source and target. OnSpawned starts the frame-flip and jitter
 * timers, OnDespawned removes them, and Update moves the endpoints and the optional muzzle and
 * impact transforms every frame. Textures come from BeamFrames, either stepped by a timer or
 * scrolled as a UV offset, and oscillation rebuilds the line with random sideways noise.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LightningEffect : MonoBehaviour
{
	public Texture[] BeamFrames;
	public float FrameStep;
	public bool RandomizeFrames;
	public int Points;
	public float MaxBeamLength;

	public float beamScale;

	public bool AnimateUV;
	public float UVTime;

	public bool Oscillate;
	public float Amplitude;
	public float OscillateTime;

	public Transform rayImpact, rayMuzzle;
	public Transform source;
	public Transform target;

	public bool Loop = true;

	private LineRenderer lineRenderer;
	private RaycastHit hitPoint;
	private int frameNo;
	private Vector3[] positions = new Vector3[2] { Vector3.zero, Vector3.zero };
	private int FrameTimerID;
	private int OscillateTimerID;
	private float beamLength;
	private float initialBeamOffset;

	// Use this for initialization
	private void Awake()
	{
		lineRenderer = GetComponent<LineRenderer>();
		if (!AnimateUV && BeamFrames.Length > 0)
			lineRenderer.material.mainTexture = BeamFrames[0];
		// This random phase for UV scrolling keeps beams spawned together from scrolling in step.
		initialBeamOffset = Random.Range(0f, 5f);
	}

	private void OnSpawned()
	{
		if (BeamFrames.Length > 1)
			Animate();
		// The beam runs its full length along z.
		beamLength = MaxBeamLength;
		if (Oscillate && Points > 0)
			OscillateTimerID = F3DTime.time.AddTimer(OscillateTime, new System.Action(OnOscillate));
	}

	private void OnDespawned()
	{
		frameNo = 0;

		if (FrameTimerID != -1)
		{
			F3DTime.time.RemoveTimer(FrameTimerID);
			FrameTimerID = -1;
		}
		if (OscillateTimerID != -1)
		{
			F3DTime.time.RemoveTimer(OscillateTimerID);
			OscillateTimerID = -1;
		}
	}

	private float GetRandomNoise()
	{
		return Random.Range(-Amplitude, Amplitude);
	}

	private void OnFrameStep()
	{
		// if randomized, set frame number as random number from zero to max length:
		if (RandomizeFrames)
			frameNo = Random.Range(0, BeamFrames.Length);

		// assign texture to renderer:
		lineRenderer.material.mainTexture = BeamFrames[frameNo];

		// increment frame counter:
		++frameNo;

		// checking for limits:
		if (frameNo == BeamFrames.Length)
		{
			// Without Loop, the timer is removed after the last frame, so that texture stays on
			// screen.
			if (Loop)
				frameNo = 0;
			else
			{
				F3DTime.time.RemoveTimer(FrameTimerID);
				FrameTimerID = -1;
			}
		}
	}

	private void OnOscillate()
	{
		// The vertex count scales with length at Points per 10 units, so MaxBeamLength 100 with
		// Points 2 gives 20 vertices. Below 2 vertices, the beam is a straight two-point line.
		int pointsNo = (int)((beamLength / 10) * Points);

		if (pointsNo < 2)
		{
			lineRenderer.SetVertexCount(2);
			lineRenderer.SetPosition(0, Vector3.zero);
			lineRenderer.SetPosition(1, new Vector3(0, 0, beamLength));
		}
		else
		{
			lineRenderer.SetVertexCount(pointsNo);
			// first point = no offset:
			lineRenderer.SetPosition(0, Vector3.zero);
			for (int i = 1; i < (pointsNo - 1); ++i)
				lineRenderer.SetPosition(i, new Vector3(GetRandomNoise(), GetRandomNoise(), (beamLength / (pointsNo - 1)) * i));

			lineRenderer.SetPosition((pointsNo - 1), new Vector3(0, 0, beamLength));
		}
	}

	private void Animate()
	{
		frameNo = 0;
		lineRenderer.material.mainTexture = BeamFrames[frameNo];
		FrameTimerID = F3DTime.time.AddTimer(FrameStep, new System.Action(OnFrameStep));
		// Frame 0 is shown at once, so the first timer tick starts from frame 1.
		frameNo = 1;
	}

	// Update is called once per frame
	private void Update()
	{
		if (AnimateUV)
			lineRenderer.material.SetTextureOffset("_MainTex", new Vector2(Time.time * UVTime + initialBeamOffset, 0));

		// Positions the lightning between the source and target
		if (source && target)
		{
			// Positions are written every frame, so the beam follows a moving source and target.
			positions[0] = source.position;
			positions[1] = target.position;

			lineRenderer.useWorldSpace = true;
			lineRenderer.SetPositions(positions);

			if (rayMuzzle)
				rayMuzzle.position = source.position;
			if (rayImpact)
				rayImpact.position = target.position;
		}
	}
}
