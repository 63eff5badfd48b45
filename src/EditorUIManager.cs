/*
 * Routes clicks from the assigned tk2d UI items to one handler, which loads the Title scene only
 * when the clicked item is named QuitBtn.
 */
using UnityEngine;


public class EditorUIManager : MonoBehaviour
{
    public tk2dUIItem[] items;
    GameObject grabbedObject;

    private void OnEnable()
    {
        foreach (var item in items)
        {
            item.OnClickUIItem += HandleClick;
        }
    }

    /// <summary>
    /// Unsubscribing here keeps a later re-enable from attaching HandleClick twice.
    /// </summary>
    private void OnDisable()
    {
        foreach (var item in items)
        {
            item.OnClickUIItem -= HandleClick;
        }
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        switch (clickedItem.name)
        {
            case "QuitBtn":
                Application.LoadLevel("Title");
                break;
            default:
                break;
        }
    }
}
