/*
 * Wobbles a mesh's vertices every frame and, when hit, briefly squashes it toward a side or corner
 * before easing back. Update picks one of three modes: a directional squash set by DeformMesh, a
 * diagonal push set by DeformMeshRebound, or an idle sine wobble. Each mode lerps the current
 * vertices toward targets built from the positions cached on the first frame. After a squash, the
 * idle mode starts with a higher snapSpeed that decays back to 5.
 */
using UnityEngine;
using DG.Tweening;

public class PaintDeform : MonoBehaviour {
	private Vector3[] baseHeight;
	private Vector2[] baseUV;

	public float scale = 0.1f;
	public float speed = 5.0f;
	public float noiseStrength = 0.1f;

	private float snapSpeed = 5.0f;

	private float noiseWalk = 1f;

	public bool isReboundDeforming = false;
	bool isDeforming = false;
	float deformTime = 0.0f;
	string deformDirection;

	private float currentDeform = 0.0f;

	void Start () 
	{
		// The idle wobble's amplitude is 0.025 to 0.075 with a random sign, and the integer
		// overload of Random.Range gives speed 3, 4 or 5.
		scale = Random.Range(0.025f,0.075f);
		if (Random.value > 0.5f)
		{
			scale *= -1f;
		}

		speed = Random.Range(3, 6);
		// At zero the Perlin term adds nothing unless noiseStrength is set later.
		noiseStrength = 0.0f;
	}

	void Update () 
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;

		// Cached once, and the indexing below assumes the mesh keeps the same vertex count
		// afterwards.
		if (baseHeight == null)
			baseHeight = mesh.vertices;

		if (baseUV == null)
			baseUV = mesh.uv;

		/////////////////////
		if (isDeforming)
		{
			deformTime -= Time.deltaTime;
			if (deformTime <= 0.0f)
			{
				snapSpeed = 10.0f;
				isDeforming = false;
			}

			Vector3[] vertices = mesh.vertices;

			for (int i = 0; i < vertices.Length; i++) 
			{
				Vector3 vertex = baseHeight[i];
				// Needs a grandparent: with its x scale 1 the shift is 0.6, and with 0.8 it is
				// 0.8.
				float heightScale = 1.0f - transform.parent.parent.localScale.x;
				float xScale = 0.8f;
				float xModifyer = 0.6f + heightScale;
				
				if (deformDirection == "Right")
				{
					vertex.x *= xScale;
					vertex.x += -xModifyer;
				}

				if (deformDirection == "Left")
				{
					vertex.x *= xScale;
					vertex.x += xModifyer;
				}

				if (deformDirection == "Down")
				{
					vertex.y *= xScale;
					vertex.y += -xModifyer;
				}

				if (deformDirection == "Up")
				{
					vertex.y *= xScale;
					vertex.y += xModifyer;
				}

				Vector3 newVertex = vertices[i];
				// At 60 frames per second, each frame moves a vertex about a sixth of the way to
				// its target.
				newVertex = Vector3.Lerp(newVertex, vertex, Time.deltaTime * 10f);
				vertices[i] = newVertex;
			}
			
			mesh.vertices = vertices;
			mesh.RecalculateNormals();
		}
		////////////////////////////
		else if (isReboundDeforming)
		{
			deformTime -= Time.deltaTime;
			if (deformTime <= 0.0f)
			{
				snapSpeed = 15.0f;
				isReboundDeforming = false;
			}

			float maxDeform = 0.25f;

			// Grows at 5 per second, so it reaches the 0.25 cap after 0.05 of the 0.1 second
			// deform time.
			currentDeform += Time.deltaTime * 5.0f;
			if (currentDeform > maxDeform)
			{
				currentDeform = maxDeform;
			}

			Vector3[] vertices = mesh.vertices;

			for (int i = 0; i < vertices.Length; i++) 
			{
				Vector3 vertex = baseHeight[i];
				float xScale = 0.75f;

				if (deformDirection == "UpperRight")
				{
					vertex += new Vector3(-currentDeform, currentDeform, 0f);
				}

				if (deformDirection == "LowerRight")
				{
					vertex += new Vector3(-currentDeform, -currentDeform, 0f);
				}

				if (deformDirection == "LowerLeft")
				{
					vertex += new Vector3(currentDeform, -currentDeform, 0f);
				}

				if (deformDirection == "UpperLeft")
				{
					vertex += new Vector3(currentDeform, currentDeform, 0f);
				}

				vertex.x *= xScale;

				Vector3 newVertex = vertices[i];
				newVertex = Vector3.Lerp(newVertex, vertex, Time.deltaTime * 10f);
				vertices[i] = newVertex;
			}
			
			mesh.vertices = vertices;
			mesh.RecalculateNormals();
		}
		////////////////////
		else
		{
			// From 15 after a rebound, snapSpeed takes 2 seconds to fall back to 5; from 10 it
			// takes 1 second.
			snapSpeed -= Time.deltaTime * 5.0f;
			if (snapSpeed <= 5.0f)
			{
				snapSpeed = 5.0f;
			}

			Vector3[] vertices = mesh.vertices;

			for (int i = 0; i < vertices.Length; i++) 
			{
				Vector3 vertex = baseHeight[i];
				vertex.y += Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y + baseHeight[i].z) * scale;
				vertex.y += Mathf.PerlinNoise(baseHeight[i].x + noiseWalk, baseHeight[i].y + Mathf.Sin(Time.time * 0.1f)) * noiseStrength;
				
				Vector3 newVertex = vertices[i];
				newVertex = Vector3.Lerp(newVertex, vertex, Time.deltaTime * snapSpeed);
				vertices[i] = newVertex;
			}
			
			mesh.vertices = vertices;
			mesh.RecalculateNormals();
		}
	}

	public void DeformMesh(string direction)
	{
		SoundManager.PlaySound("Blop-Hit", true);

		deformDirection = direction;

		deformTime = 0.1f;
		isDeforming = true;
	}

	public void DeformMeshRebound(int angle)
	{
		SoundManager.PlaySound("Blop-Hit", true);

		// Other angles keep the previous deformDirection.
		switch (angle)
		{
			case 0:
				deformDirection = "UpperRight";
				break;
			case 90:
				deformDirection = "LowerRight";
				break;
			case 180:
				deformDirection = "LowerLeft";
				break;
			case 270:
				deformDirection = "UpperLeft";
				break;
			default:
				break;
		}

		currentDeform = 0.0f;
		deformTime = 0.1f;
		isReboundDeforming = true;
	}
}
