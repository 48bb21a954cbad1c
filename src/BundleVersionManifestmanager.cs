/*
 * Keeps the device's cached asset bundles in line with a remote version manifest. Start registers
 * the static instance and runs InitializeManager on the borrowed MonoBehaviour: it retries
 * fetching the remote manifest until one parses with a positive Version, reads the local copy from
 * persistentDataPath, and builds the list of bundles to fetch. The host must call Update every
 * frame, which downloads the head of that list one bundle at a time until it is empty. Only then
 * is the remote manifest's raw text written over the local copy and IsInitialized set, so a run
 * cut short compares against the old manifest again next time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class BundleVersionManifestManager
{
    /// <summary>
    /// Set by Start to the most recently started manager.
    /// </summary>
    public static BundleVersionManifestManager instance = null;

    /// <summary>
    /// Host component whose StartCoroutine runs this class's coroutines, as the class is not a
    /// MonoBehaviour itself.
    /// </summary>
    private MonoBehaviour mono;

    private BundleVersionManifest remoteManifest;
    private BundleVersionManifest localManifest;
    private string currentStatus = string.Empty;
    /// <summary>
    /// Raw XML of the accepted remote manifest, written verbatim to the cache by
    /// SaveManifestToCache.
    /// </summary>
    private string remoteManifestData = string.Empty;

    /// <summary>
    /// The one in-flight download; null between bundles and after an error.
    /// </summary>
    private WWW currentDownloadingBundle;

    /// <summary>
    /// Bundles still to download, consumed from index 0 by Update; null when the local and remote
    /// manifest versions match.
    /// </summary>
    private List<BundleVersion> listOfBundlesToDownload;

    private bool isInitialized = false;

    public bool IsInitialized => isInitialized;

    public string CurrentDownloadStatusLog => currentStatus;

    /// <summary>
    /// Fraction of the remote bundles already done: with 10 listed and 4 left, (10 - 4) / 10 = 0.6.
    /// Returns 0 before the list exists and when the manifest versions match, since the list is
    /// then null.
    /// </summary>
    public float DownloadProgress
    {
        get
        {
            return listOfBundlesToDownload == null || remoteManifest == null ? 0 : ((float)(remoteManifest.bundleVersions.Length - listOfBundlesToDownload.Count)) / (float)remoteManifest.bundleVersions.Length;
        }
    }

    #region PublicMethods

    public void Start(MonoBehaviour mono)
    {
        this.mono = mono;
        instance = this;

        mono.StartCoroutine(InitializeManager());
    }

    /// <summary>
    /// Reads from the remote manifest, so it needs FetchManifestFromS3 to have succeeded first;
    /// names the manifest does not list give 0.
    /// </summary>
    public int GetBundleVersion(string name)
    {
        if (remoteManifest.bundleVersionsSorted.ContainsKey(name))
            return remoteManifest.bundleVersionsSorted[name].version;
        return 0;
    }

    /// <summary>
    /// Must be polled each frame by the owner; returns at once when nothing is queued.
    /// </summary>
    public void Update()
    {
        if (listOfBundlesToDownload == null || (listOfBundlesToDownload != null && listOfBundlesToDownload.Count == 0))
            return;

        // LoadFromCacheOrDownload keys Unity's cache by URL and version, so a bundle already
        // cached at this version is not fetched again.
        if (currentDownloadingBundle == null)
        {
            currentDownloadingBundle = WWW.LoadFromCacheOrDownload(ServerPathConfigs.GetPath(listOfBundlesToDownload[0].bundleName, true, false), listOfBundlesToDownload[0].version);

            Debug.Log("Download started: " + currentDownloadingBundle.url);
            FVApplication.instance.analyticsController.BundleDownloadStarted(listOfBundlesToDownload[0].bundleName); 

            
            SetCurrentStatus("Downloading:" + listOfBundlesToDownload[0].bundleName);
        }

        // On error the handle is dropped while the bundle stays at the head of the list, so the
        // next Update starts it again.
        if (!string.IsNullOrEmpty(currentDownloadingBundle.error))
        {
            Debug.LogError("ERROR while downloading bundle : " + currentDownloadingBundle.url);
            currentDownloadingBundle = null;
        }

        if (currentDownloadingBundle != null && currentDownloadingBundle.isDone)
        {
            Debug.Log("Download completed: " + currentDownloadingBundle.url);
            FVApplication.instance.analyticsController.BundleDownloadCompleted(listOfBundlesToDownload[0].bundleName);
            // Unload(true) releases the bundle and any assets loaded from it; the downloaded copy
            // stays in Unity's cache.
            currentDownloadingBundle.assetBundle.Unload(true);
            listOfBundlesToDownload.RemoveAt(0);
            currentDownloadingBundle = null;

            // The completion analytics event fires once, when the last bundle is removed.
            if (listOfBundlesToDownload.Count == 0)
            {
                Debug.Log("Completed..");
                FVApplication.instance.analyticsController.OnAssetBundleDownloadCompleted();
            }
        }
    }
    #endregion

    #region PrivateMethods

    /// <summary>
    /// Each stage depends on the one before: the download list needs both manifests, and the local
    /// cache is overwritten only after Update has drained the list.
    /// </summary>
    IEnumerator InitializeManager()
    {
        SetCurrentStatus("Fetching Manifest from Server");
        yield return mono.StartCoroutine(FetchManifestFromS3());

        // FetchManifestFromS3 loops until remoteManifest is set, so this wait returns immediately
        // once that coroutine ends.
        while (remoteManifest == null)
            yield return null;

        SetCurrentStatus("Fetching Manifest from Cache");
        FetchManifestFromCache();

        SetCurrentStatus("Preparing files to download");
        listOfBundlesToDownload = GetListOfBundlesToDownload();


        // A null list means the versions matched, so no download analytics or loading message are
        // shown.
        if (listOfBundlesToDownload != null)
        {
            FVApplication.instance.analyticsController.OnAssetBundleDownloadStarted();
            Debug.Log("Need To Download bundles : " + listOfBundlesToDownload.Count);
            FVApplication.instance.loadingScreenScript.ShowRtfMessage();
            for (int i = 0; i < listOfBundlesToDownload.Count; i++)
            {
                Debug.Log("Downloading:" + listOfBundlesToDownload[i].bundleName);
            }
        }

        // Update removes entries as downloads finish; this coroutine only waits for that to
        // happen.
        while (listOfBundlesToDownload != null && listOfBundlesToDownload.Count > 0)
            yield return null;

        SetCurrentStatus("Download completed. Saving manifest");
        Debug.Log("All the bundles are downloaded. So Saving remote manist to local manifest");
        SaveManifestToCache();
        isInitialized = true;

        yield return null;
    }

    /// <summary>
    /// Retries once a second until a manifest downloads, deserializes and has a positive Version; a
    /// download error, a parse exception or a Version of 0 or less each lead to another try.
    /// </summary>
    IEnumerator FetchManifestFromS3()
    {
        string path = ServerPathConfigs.GetPath("BundleVersionManifest.xml", false, false);

        while (remoteManifest == null)
        {
            using (WWW www = new WWW(path))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Download Success\n" + www.text);
                    try
                    {
                        using (TextReader reader = new StringReader(www.text))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(BundleVersionManifest));
                            remoteManifest = (BundleVersionManifest)serializer.Deserialize(reader);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning("Deserialize Error:" + e.Message);
                    }

                    if (remoteManifest != null && remoteManifest.Version > 0)
                    {
                        Debug.Log("Deserialize success. Remote Version :" + remoteManifest.Version);
                        // Stored only after validation, so the cache never receives a rejected
                        // manifest.
                        remoteManifestData = www.text;
                        remoteManifest.Init();
                    }
                    else
                    {
                        remoteManifest = null;
                    }
                }
                else
                {
                    Debug.LogWarning("Download Error:" + www.error);
                }
            }

            if (remoteManifest == null)
            {
                Debug.LogError("Re downloading manifest as it was not downloaded");
                yield return new WaitForSeconds(1);
            }
        }
        
        yield return null;
    }

    /// <summary>
    /// A missing file leaves localManifest null, which makes GetListOfBundlesToDownload queue every
    /// remote bundle; Init is called only on a manifest whose Version is positive.
    /// </summary>
    void FetchManifestFromCache()
    {
        string localPath = Path.Combine(Application.persistentDataPath, "BundleVersionManifest.xml");

        if (File.Exists(localPath))
        {
            string localManifestData = File.ReadAllText(localPath);
            using (TextReader reader = new StringReader(localManifestData))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BundleVersionManifest));
                localManifest = (BundleVersionManifest)serializer.Deserialize(reader);
            }

            if (localManifest != null && localManifest.Version > 0)
            {
                Debug.Log("Deserialize success. Local Version :" + localManifest.Version);
                localManifest.Init();
            }
        }
        else
        {
            Debug.LogWarning("Local manifest not found");
        }
    }

    /// <summary>
    /// Example: local version 3 lists A at 1 and B at 2, remote version 4 lists A at 1, B at 3 and
    /// C at 1; B changed and C is new, so the result is [B, C]. Bundles dropped from the remote
    /// manifest are ignored, and equal manifest versions return null without comparing bundles.
    /// </summary>
    List<BundleVersion> GetListOfBundlesToDownload()
    {
        if (localManifest == null)
        {
            Debug.Log("Local Manifest not found. So downloading all the bundles");
            // Copies the array, so Update's RemoveAt never shrinks the manifest that
            // DownloadProgress divides by.
            return new List<BundleVersion>(remoteManifest.bundleVersions);
        }

        if (localManifest.Version == remoteManifest.Version)
        {
            Debug.Log("Manifest versions are same. So no bundles are downloaded");
            return null;
        }

        List<BundleVersion> listToDownload = new List<BundleVersion>();

        foreach (var version in remoteManifest.bundleVersions)
        {
            if (!localManifest.bundleVersionsSorted.ContainsKey(version.bundleName))
            {
                listToDownload.Add(version);
            }
            else if (localManifest.bundleVersionsSorted[version.bundleName].version != version.version)
            {
                listToDownload.Add(version);
            }
        }

        return listToDownload;
    }

    /// <summary>
    /// Writes the remote text rather than a re-serialized object, replacing any earlier cache file.
    /// </summary>
    void SaveManifestToCache()
    {
        string localPath = Path.Combine(Application.persistentDataPath, "BundleVersionManifest.xml");
        File.WriteAllText(localPath, remoteManifestData);
        Debug.Log("Remote maniest is saved locally at " + localPath);
    }

    void SetCurrentStatus(string text)
    {
        currentStatus = text;
    }
    #endregion
}
