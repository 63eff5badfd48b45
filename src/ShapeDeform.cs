/*
 * Makes a mesh ripple each frame by adding a sine wave and Perlin noise to the height of every
 * vertex, measured from the vertices captured on the first update. OnEnable picks the wave's
 * targets, and Update eases the live amplitudes toward them, so a StartStraight mesh begins flat
 * and bends in gradually.
 */
using UnityEngine;
using DG.Tweening;

public class ShapeDeform : MonoBehaviour {

    public float scale = 0.1f;
    public float speed = 5;
    public float noiseStrength = 0.1f;
    public bool OnlyRenderScreen;
    public bool StartStraight;
    public float rampSpeed = 1;
    float currScale;
    float currNoise;
    float noiseWalk = 1;

    Vector3[] baseHeight;

    void OnEnable()
    {
        // These overwrite Inspector values on every enable, and speed uses the int overload, so it
        // is 2 to 5.
        scale = Random.Range(0.05f, 0.15f);
        speed = Random.Range(2, 6);
        noiseStrength = 0.1f;
        if (StartStraight) {
            currScale = 0;
            currNoise = 0;
        } else {
            currScale = scale;
            currNoise = noiseStrength;
        }
    }

    void Update()
    {
        // With OnlyRenderScreen set, an off-screen object skips deformation and has its collider
        // off until it is visible again.
        if (OnlyRenderScreen) {
            if (GetComponent<Renderer>().isVisible == false) {
                if (GetComponent<Collider>()) {
                    GetComponent<Collider>().enabled = false;
                }
                return;
            } else {
                if (GetComponent<Collider>()) {
                    GetComponent<Collider>().enabled = true;
                }
            }
        }

        // Each frame closes a deltaTime*rampSpeed share of the gap, which is about 1.7% at 60 fps
        // with rampSpeed 1.
        currScale = Mathf.Lerp (currScale, scale, Time.deltaTime * rampSpeed);
        currNoise = Mathf.Lerp (currNoise, noiseStrength, Time.deltaTime * rampSpeed);

        Mesh mesh = GetComponent<MeshFilter>().mesh;

        // The base vertices are cached once, so the offsets are always taken from the undeformed
        // shape and never build up across frames.
        if (baseHeight == null)
            baseHeight = mesh.vertices;

        Vector3[] verticies = new Vector3[baseHeight.Length];
        for (var i = 0; i < verticies.Length; i++) {
            var vertex = baseHeight[i];
            // The sum of the vertex's coordinates shifts the phase, so neighbouring vertices rise
            // and fall out of step.
            vertex.y += Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y + baseHeight[i].z ) * currScale;
            vertex.y += Mathf.PerlinNoise(baseHeight[i].x + noiseWalk, baseHeight[i].y + Mathf.Sin(Time.time * 0.1f)) * currNoise;
            verticies[i] = vertex;
        }

        mesh.vertices = verticies;
        mesh.RecalculateNormals();
    }
}
