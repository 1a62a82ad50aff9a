using UnityEngine;

/// <summary>
/// Wraps calls to the Android plugin for storage checks and opening apps. On other platforms the
/// readable and removable checks return false and callShowApp does nothing.
/// </summary>
public class SDCard {
	
	private AndroidNativeObjectInt androidNative;
	private const string CLASS_NAME = "com.androidnative.gms.googleplus.GoogleSocialApi";

	public SDCard()
	{
		// androidNative is created only on Android, so every method that uses it checks the
		// platform before making the call.
		if(Application.platform == RuntimePlatform.Android){
			androidNative = new AndroidNativeObjectInt(string.Empty, CLASS_NAME);
		}
	}
	
	public bool isExternalStorageRemovable() //Android.os.Environment
	{
		if(Application.platform != RuntimePlatform.Android)
			return false;

		return androidNative.Plugin.Call<bool>("isExternalStorageRemovable"); 
	}

	public bool isExternalStorageAvailable() //Android.os.Environment
	{
		// This returns true on every platform.
		return true;
	}

	public bool isExternalStorageReadable() //Android.os.Environment
	{
		if(Application.platform != RuntimePlatform.Android)
			return false;

		return androidNative.Plugin.Call<bool>("isExternalStorageReadable");
		
	}

	public string getExternalPath() //Android.os.Environment
	{
		// This returns the same path on every platform, including non-Android ones.
		return Application.persistentDataPath;
	}
	
	public void callShowApp(string packageId)
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            androidNative.Plugin.Call<bool>("tryOpenAppOrMarket", packageId);

        }
	}


}
