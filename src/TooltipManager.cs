/*
 * Scrolls a row of up to three text tooltips leftward, taking them in shuffled order from the
 * "Tooltips" array of a JSON manifest in Resources. Each frame it refills the row to maxTooltips,
 * placing each new tooltip tooltipSpacing past the farthest right edge. It then moves all of them
 * left and destroys any whose right edge has passed Boundary. Once every tip has been shown, the
 * list is reshuffled and shown again.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class TooltipManager : MonoBehaviour {

	public GameObject TextPrefab;
	public Transform Boundary;

	private List<Transform> Tooltips = new List<Transform>();
	private int maxTooltips = 3;
	private float tooltipSpacing = 75f;

	private float scrollSpeed = 250f;

	private List<string> ShuffledTooltips;
	private JSONArray ParsedTooltips;
	private int currentTip;

	private string[] RandomSmile = {":)", ";)", ":D", ";D", ":P", ";P", ":V"};

	void Start () {
		TextAsset asset = Resources.Load<TextAsset>("Tooltips/TooltipManifest");
		var raw = JSON.Parse(asset.text);

		ParsedTooltips = raw["Tooltips"].AsArray;
		RestartTooltips();
	}

	void RestartTooltips()
	{
		currentTip = 0;

		ShuffledTooltips = new List<string>();

		for (int i=0; i < ParsedTooltips.Count; i++)
		{
			ShuffledTooltips.Add((string)ParsedTooltips[i]);
		}

		Shuffle(ShuffledTooltips);
	}

	void Shuffle(List<string> list)  
	{  
		System.Random random = new System.Random();  

		for (int i=0; i < list.Count; i++) 
		{
			// random.Next(i, Count) picks an index from i to Count-1, so each slot swaps with
			// itself or a later slot, giving a Fisher-Yates shuffle.
			Swap(list, i, random.Next(i, list.Count));  
		}
	} 

	void Swap(List<string> list, int i, int j) {

		string temp = list[i];  
		list[i] = list[j];  
		list[j] = temp;  
	}

	void Update () {
		GenerateTooltips();
		ScrollTooltips();
	}

	void GenerateTooltips() {
		while (Tooltips.Count < maxTooltips)
		{
			float pos = FindFarthestTooltip();

			GameObject gClone = (GameObject)Instantiate(TextPrefab);
			gClone.name = "Tooltip";
			gClone.transform.parent = transform;
			// With an empty row the first tooltip starts at x = 75, because largestX starts at 0.
			gClone.transform.localPosition = new Vector3(pos, 0);
			Tooltips.Add(gClone.transform);

			tk2dTextMesh text = gClone.GetComponent<tk2dTextMesh>();

			text.text = ShuffledTooltips[currentTip]+"     "+RandomSmile[Random.Range(0, RandomSmile.Length)];
			currentTip++;

			// Reshuffling after the last tip means the next tooltip can repeat the one just shown.
			if (currentTip >= ShuffledTooltips.Count)
			{
				RestartTooltips();
			}
		}
	}

	float FindFarthestTooltip() {

		float largestX = 0;

		foreach (Transform t in Tooltips)
		{
			tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();

			// Placement and removal both measure width with the same estimated mesh bounds of the
			// text.
			float rightEdge = t.localPosition.x + text.GetEstimatedMeshBoundsForString(text.text).size.x;

			if (rightEdge > largestX)
			{
				largestX = rightEdge;
			}
		}

		return largestX + tooltipSpacing;
	}

	void ScrollTooltips()
	{
		for (int i=0; i < Tooltips.Count; i++)
		{
			Transform t = Tooltips[i];
			tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
			
			t.localPosition += Vector3.left * Time.deltaTime * scrollSpeed;

			float rightEdge = t.localPosition.x + text.GetEstimatedMeshBoundsForString(text.text).size.x;
			
			if (rightEdge < Boundary.localPosition.x)
			{
				Destroy(t.gameObject);
				Tooltips.RemoveAt(i);
				// Stepping back keeps the loop on the element that shifted into slot i after the
				// removal.
				i--;
			}
		}
	}

}
