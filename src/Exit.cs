/*
 * Plays a one-time filling animation on an exit: Ooze greys it out and raises the Dead child,
 * while Grate lifts the Grate child in two steps. Both scale LinkedUI to full size after half a
 * second.
 */
using UnityEngine;
using DG.Tweening;

public class Exit : MonoBehaviour
{
    public tk2dSprite LinkedUI;
    bool Filled = false;
    [HideInInspector]
    public bool isEnabled = true;

    public void Ooze()
    {
        // Filled is shared with Grate, so whichever of the two runs first blocks the other.
        if (Filled) return;
        Filled = true;
        SoundManager.PlaySound("Blop-Tarpit");
        LinkedUI.color = new Color(.4f, .4f, .4f, 1);
        LinkedUI.transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack).SetDelay(.5f);

        transform.Find("Dead").localPosition = new Vector3(0, -.5f, 0);
        transform.Find("Dead").gameObject.SetActive(true);

        DOTween.To(() =>
        {
            return GetComponent<Renderer>().material.color;
        }, x =>
        {
            GetComponent<Renderer>().material.color = x;
        }, new Color(.4f, .4f, .4f, 1f), .5f).SetEase(Ease.OutCubic).SetDelay(.75f);

        transform.Find("Dead").DOLocalMove(new Vector3(0, .5f, 0), 1).SetEase(Ease.OutBack).SetDelay(.75f);
    }

    public void Grate()
    {
        if (Filled) return;
        Filled = true;
        LinkedUI.transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack).SetDelay(.5f);

        transform.Find("Grate").DOLocalMove(new Vector3(0, .75f, 0), .25f).SetEase(Ease.OutCubic).SetDelay(.75f);
        // Starts at 1s, just as the first 0.25s move (delayed 0.75s) ends, so the grate rises to
        // 0.75 and then to 0.95.
        transform.Find("Grate").DOLocalMove(new Vector3(0, .95f, 0), .25f).SetEase(Ease.OutCubic).SetDelay(1f);
    }
}
