/*
 * Captures the current screen as a PNG, saves it under a timestamped name in the app's persistent
 * data folder and, outside the editor, opens the Android share chooser with that file and the
 * Message text attached. Share starts the ShareScreenshot coroutine, and isProcessing stops a
 * second capture from starting while one is still running.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;

public class Screenshot : MonoBehaviour
{
	bool isProcessing;
    public string Message;

	public void Share()
	{
		// Further taps while a capture is running are ignored.
		if(isProcessing == false)
			StartCoroutine( ShareScreenshot() );
	}

	public IEnumerator ShareScreenshot()
	{
		isProcessing = true;
			
		// ReadPixels copies whatever is in the frame buffer, so the coroutine waits until the
		// frame has fully rendered.
		yield return new WaitForEndOfFrame();
			
		// create the texture
		Texture2D screenTexture = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, true );
		screenTexture.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
		screenTexture.Apply();

		byte[] dataToSave = screenTexture.EncodeToPNG();
		Destroy(screenTexture);
		// The timestamp goes down to the second, so two captures within the same second write to
		// the same file.
		string destination = Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
		File.WriteAllBytes(destination, dataToSave);

        // In the editor the file is only written to disk, with no share intent.
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            // Concatenating with an empty string turns a null Message into an empty string.
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), string.Empty + Message);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call("startActivity", intentObject);
        }

        // The flag is cleared only after the share activity has been started.
        isProcessing = false;
	}

}
