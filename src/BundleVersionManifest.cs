/*
 * Holds an asset bundle version manifest read from XML: a manifest version, a cache-clearing flag
 * and an array of per-bundle versions. After deserialization, Init must be called to index the
 * array by bundle name into bundleVersionsSorted.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class BundleVersionManifest
{
    [XmlElement("version")]
    public int Version { get; set; }

    [XmlElement("clearCacheOnVersionChange")]
    public bool ClearCacheOnVersionChange = false;

    [XmlElement("bundleVersion")]
    public BundleVersion[] bundleVersions;

    /// <summary>
    /// Excluded from XML and filled only by Init.
    /// </summary>
    [XmlIgnore]
    public Dictionary<string, BundleVersion> bundleVersionsSorted = new Dictionary<string, BundleVersion>();



    public void Init()
    {
        Debug.Log("Asset Manifest Init");
        
        foreach (BundleVersion bundleVersion in bundleVersions)
        {
            // On a repeated bundle name, the first entry stays and later ones are only logged.
            if (bundleVersionsSorted.ContainsKey(bundleVersion.bundleName))
            {
                Debug.LogError("ERROR. Bundle name repeated in manifest " + bundleVersion.bundleName);
              
            }
            else
            {
                bundleVersionsSorted[bundleVersion.bundleName] = bundleVersion;
            }
        }
    }
}
