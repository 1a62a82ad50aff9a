/*
 * Stores an icon's package id and passes it to SlotsPreferences to open that app.
 */
using UnityEngine;

public class IconExtras : MonoBehaviour {

    private string package;

    public string Package
    {
        get { return package; }
        set { package = value; }
    }

    public void showApp()
    {
        SlotsPreferences.Instance.callShowApp(package);
    }
}
