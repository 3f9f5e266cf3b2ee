// The board camera: a view per CameraMode (TOP over the board, LANE over the combat lanes), stepped
// along the mode's bounds by CycleView, and zoomed with the mouse wheel unless the camera is static.
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
	[Serializable]
	public class ModeView
	{
		public CameraMode mode;
		/// <summary>x of the camera, and the z range it may take.</summary>
		public CameraBounds bounds = new CameraBounds();
		/// <summary>Height and rotation of the camera in this mode.</summary>
		public float height = 400f;
		public Vector3 eulerAngles = new Vector3(90f, 0f, 0f);
		/// <summary>Views CycleView steps through, from maxZ to minZ; 1 keeps the camera at maxZ.</summary>
		public int cycleViews = 1;
	}

	public List<ModeView> bounds = new List<ModeView>();
	/// <summary>The view of the current mode the camera shows.</summary>
	public int cycleIndex;

	Camera cam;
	public Camera Camera { get { if (!cam) cam = GetComponent<Camera>(); return cam; } }

	public CameraMode mode { get; private set; }

	public void SwitchMode(CameraMode newMode)
	{
		mode = newMode;
		Place();
	}

	/// <summary>Moves to the next view of the current mode, back to the first after the last.</summary>
	public void CycleView()
	{
		ModeView v = Current();
		cycleIndex = v != null && v.cycleViews > 1 ? (cycleIndex + 1) % v.cycleViews : 0;
		Place();
	}

	ModeView Current()
	{
		return bounds.Find(b => b.mode == mode);
	}

	void Place()
	{
		ModeView v = Current();
		if (v == null)
			return;
		float k = v.cycleViews > 1 ? (float)(cycleIndex % v.cycleViews) / (v.cycleViews - 1) : 0f;
		transform.position = new Vector3(v.bounds.x, v.height, Mathf.Lerp(v.bounds.maxZ, v.bounds.minZ, k));
		transform.eulerAngles = v.eulerAngles;
	}

	void Update()
	{
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel == 0f || Options.staticCameraMode.Value)
			return;
		// Moves along the view direction; the zoom sensitivity option sets the units per wheel step.
		Vector3 p = transform.position + transform.forward * wheel * Options.zoomSensitivity.Value;
		ModeView v = Current();
		if (v != null)
			p.z = Mathf.Clamp(p.z, Mathf.Min(v.bounds.minZ, v.bounds.maxZ), Mathf.Max(v.bounds.minZ, v.bounds.maxZ));
		transform.position = p;
	}
}
