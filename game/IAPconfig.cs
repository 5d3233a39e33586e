/*
 * Maps product IDs to store-specific SKUs for the current platform. The constructor fills the
 * table that maps Application.platform names to SKUPlatform field names. Init must run before
 * GetPlatformSKUID, because it indexes IDProduct into AllIDparams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "IAPconfig", menuName = "IAPconfig", order = 1)]
public class IAPconfig : ScriptableObject
{
    [Serializable]
    public struct SKUPlatform
    {
        public string ID;
        public string GooglePlay;
        public string AppleAppStore;
        public string WindowsEditor;
        public string OSXEditor;
    }

    public List<SKUPlatform> IDProduct;

    private Dictionary<string, SKUPlatform> AllIDparams;

    //available platforms
    private Dictionary<string, string> platforms;

    //it's names for use at platforms. get previous
    //https://docs.unity3d.com/2018.3/Documentation/ScriptReference/Application-platform.html
    //https://docs.unity3d.com/Manual/UnityIAPDistributionPlatformIDs.html

    public IAPconfig()
    {
        // Entries come from the serialized asset data; the constructor only makes sure the list is
        // never null.
        IDProduct = new List<SKUPlatform>();
        AllIDparams = new Dictionary<string, SKUPlatform>();
        platforms = new Dictionary<string, string>()
        {
            //Application.platform                              //Unity IAP platform
            { "Android",      "GooglePlay"        },
            { "IPhonePlayer", "AppleAppStore"     },
            { "WindowsEditor","WindowsEditor"     },
            { "OSXEditor",    "OSXEditor"         },
        };
    }

    /// <summary>
    /// When IDs repeat, the first entry wins and later ones are ignored. Calling Init again adds
    /// only IDs not already present.
    /// </summary>
    public void Init()
    {
        for (var i = 0; i < IDProduct.Count; i++)
        {
            if (AllIDparams.ContainsKey(IDProduct[i].ID) == false)
            {
                AllIDparams.Add(IDProduct[i].ID, IDProduct[i]);
            }
        }
    }

    /// <summary>
    /// Gets the current type of the platform.
    /// </summary>
    /// <returns>The current platform.</returns>
    public string GetCurrentPlatform()
    {
        //get this platform name
        var currentPlatformName = Application.platform.ToString();

        //try to find it at supported platforms
        if (platforms.ContainsKey(currentPlatformName) == false)
        {
            // An unsupported platform is logged and gives an empty string rather than throwing.
            Debug.LogError($"can't find platformname '{currentPlatformName}'");
            return string.Empty;
        }

        //else - return it
        return platforms[currentPlatformName];
    }

    /// <summary>
    /// Returns an empty string for an unknown product ID.
    /// </summary>
    internal string GetPlatformSKUID(string IDProduct)
    {
        if (AllIDparams.ContainsKey(IDProduct) == false)
        {
            return string.Empty;
        }

        // Reflection turns the platform name into a SKUPlatform field name, so on Android the
        // GooglePlay field is read. The platform index is not checked first, so an unsupported
        // platform throws KeyNotFoundException here.
        var field = typeof(SKUPlatform).GetField(platforms[Application.platform.ToString()]);

        var value = field.GetValue(AllIDparams[IDProduct]);

        return value.ToString();
    }
}
