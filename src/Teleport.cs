/*
 * Declares an empty MonoBehaviour component holding no data or behaviour.
 */
using UnityEngine;
using DG.Tweening;
using SimpleJSON;

public class Teleport : MonoBehaviour {
}
