/*
 * Shows a frame rate on this object's tk2dTextMesh, averaged over updateInterval seconds and
 * coloured red under 10, yellow under 30 and green otherwise.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5F;

    private float accum;
    private int frames;
    private float timeleft;

    // Use this for initialization
    void Start()
    {
        timeleft = updateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's instantaneous rate, scaled by timeScale; dividing by frames later
        // gives the mean of these rates, so frames at 50 and 30 give 40.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            string format = string.Format("{0:F2} FPS", fps);
            gameObject.GetComponent<tk2dTextMesh>().text = format;
            if (fps < 10)
                gameObject.GetComponent<tk2dTextMesh>().color = Color.red;
            else
            if (fps < 30)
                gameObject.GetComponent<tk2dTextMesh>().color = Color.yellow;
            else
                gameObject.GetComponent<tk2dTextMesh>().color = Color.green;
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
            gameObject.GetComponent<tk2dTextMesh>().Commit();
        }
	}
}
