// Stand-in for 2D Toolkit (tk2d): tk2dUIItem, a touchable UI item raising press/release events.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnUpUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;

    static bool InputBlocked {
        get { return tk2dUIManager.Instance != null && !tk2dUIManager.Instance.InputEnabled; }
    }

    // Host side (the start and tests): a touch going down on this item.
    public void Press() {
        if (InputBlocked) return;
        if (OnDownUIItem != null) OnDownUIItem(this);
    }

    // Host side: the touch lifting, over the item (Up, Click, Release) or off it (Up, Release).
    public void Release(bool over) {
        if (InputBlocked) return;
        if (OnUpUIItem != null) OnUpUIItem(this);
        if (over && OnClickUIItem != null) OnClickUIItem(this);
        if (OnReleaseUIItem != null) OnReleaseUIItem(this);
    }
}
