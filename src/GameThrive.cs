using UnityEngine;

/*
 * These files are for deprecation notifications for methods and class names replaced in previous versions.
 * Full backwards compatibility will be maintained.
 * These obsolete annotations will be removed at some point, IE: v3.0.
 */

[System.Obsolete ("GameThive is now called OneSignal. Please rename places where you use GameThrive to OneSignal including your AndroidManifest.xml if your app is for Android.")]
public class GameThrive : OneSignal {
}
