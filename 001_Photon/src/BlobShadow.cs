/*
 * Keeps a projector blob shadow under a target transform. Awake caches the main camera and child
 * projector. Start sizes the projector from the target collider's bounds, and FixedUpdate moves
 * and yaws the shadow each physics step. The projector is switched off beyond 200 units from the
 * camera, and the shadow destroys itself once the target is gone.
 */
using System;
using UnityEngine;

public class BlobShadow : MonoBehaviour
{
	private void Awake()
	{
		this.camTrans = Camera.main.transform;
		this.proj = base.GetComponentInChildren<Projector>();
	}

	private void Start()
	{
		// World bounds are axis-aligned, so the target is briefly set to identity rotation to read
		// its unrotated size and is restored afterwards.
		Quaternion rotation = this.targetParent.transform.rotation;
		this.targetParent.transform.rotation = Quaternion.identity;
		if (this.targetParent && this.targetParent.GetComponent<Collider>() != null)
		{
			// Example: extents z 2 and x 1 give orthographicSize 3 (2 × 1.5) and aspectRatio 0.5.
			float orthographicSize = this.targetParent.GetComponent<Collider>().bounds.extents.z * this.blobSizeMultiplier;
			float aspectRatio = this.targetParent.GetComponent<Collider>().bounds.extents.x / this.targetParent.GetComponent<Collider>().bounds.extents.z;
			base.transform.GetChild(0).GetComponent<Projector>().orthographicSize = orthographicSize;
			base.transform.GetChild(0).GetComponent<Projector>().aspectRatio = aspectRatio;
		}
		this.targetParent.transform.rotation = rotation;
	}

	private void FixedUpdate()
	{
		if (this.targetParent)
		{
			this.proj.enabled = (Vector3.Distance(this.targetParent.position, this.camTrans.position) < 200f);
			if (!this.proj.enabled)
			{
				return;
			}
			base.transform.position = this.targetParent.position + this.globalOffset + this.targetParent.TransformDirection(this.localOffset);
			if (this.targetParent.GetComponent<Rigidbody>() != null)
			{
				// Adds one step of velocity so the shadow sits where the body will be after this
				// step rather than trailing it.
				base.transform.position += this.targetParent.GetComponent<Rigidbody>().velocity * Time.fixedDeltaTime;
			}
			// Looks along the target's forward flattened to the horizontal, so only yaw is copied.
			base.transform.LookAt(base.transform.position + new Vector3(this.targetParent.forward.x, 0f, this.targetParent.forward.z));
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public const int blobShadowUpToQualityLevel = 2;

	public Transform targetParent;

	public Vector3 localOffset;

	public Vector3 globalOffset;

	private Transform camTrans;

	private Projector proj;

	private float blobSizeMultiplier = 1.5f;
}
