/*
 * Fills an in-app purchase panel with the texts, prices and icon for world 7, 8 or 9, taking
 * prices from SaveManager's static fields.
 */
using UnityEngine;

public class IAPTitle : MonoBehaviour {

	public int World;

	/// <summary>
	/// World is stored first, then seven named children are looked up; if any of them is missing,
	/// the lookup throws before any text changes.
	/// </summary>
	public void Setup (int world) {
		World = world;
		tk2dTextMesh tryBlock = transform.Find("TryBlock").GetComponent<tk2dTextMesh>();
		tk2dTextMesh tryLevel = transform.Find("TryLevel").GetComponent<tk2dTextMesh>();
		tk2dTextMesh platformText1 = transform.Find("IAPText1").GetComponent<tk2dTextMesh>();
		tk2dTextMesh platformPrice1 = transform.Find("IAPPrice1").GetComponent<tk2dTextMesh>();
		tk2dTextMesh platformText2 = transform.Find("IAPText2").GetComponent<tk2dTextMesh>();
		tk2dTextMesh platformPrice2 = transform.Find("IAPPrice2").GetComponent<tk2dTextMesh>();
		tk2dSprite icon = transform.Find("Icon").GetComponent<tk2dSprite>();
		// Any other world matches no case, so World is stored but every text and the icon keep
		// what they showed before.
		switch (world) {
		case 7:
			tryBlock.text = "Boost Block";
			tryLevel.text = "Level 7-1";
			platformText1.text = "Platform 7";
			platformPrice1.text = SaveManager.IAP_Platform7_Price;
			// All three worlds offer the same second option, the 7-9 pack priced by
			// IAP_PlatformPack1_Price.
			platformText2.text = "Platform 7-9";
			platformPrice2.text = SaveManager.IAP_PlatformPack1_Price;
			icon.SetSprite("IAP-mech-boostblocks");
			// Each world's icon gets its own fixed local offset.
			icon.transform.localPosition = new Vector3(-247, -362,0);
			break;
		case 8:
			tryBlock.text = "Rebound Block";
			tryLevel.text = "Level 8-1";
			platformText1.text = "Platform 8";
			platformPrice1.text = SaveManager.IAP_Platform8_Price;
			platformText2.text = "Platform 7-9";
			platformPrice2.text = SaveManager.IAP_PlatformPack1_Price;
			icon.SetSprite("IAP-mech-rebound");
			icon.transform.localPosition = new Vector3(-260, -357,0);
			break;
		case 9:
			tryBlock.text = "Spray Stop";
			tryLevel.text = "Level 9-1";
			platformText1.text = "Platform 9";
			platformPrice1.text = SaveManager.IAP_Platform9_Price;
			platformText2.text = "Platform 7-9";
			platformPrice2.text = SaveManager.IAP_PlatformPack1_Price;
			icon.SetSprite("IAP-mech-paintstop");
			icon.transform.localPosition = new Vector3(-250, -364,0);
			break;
		}
	}
}
