/*
 * Builds asset URLs from a fixed base path, a version string and a platform folder. FullPath
 * composes these once and caches the result. GetPath appends a Bundles or Images subfolder and the
 * file name to FullPath. The platform folder used is the Android constant.
 */
using UnityEngine;

public class ServerPathConfigs
{
	public const string BASE_PATH = "https://cdn.acme.example/village-assets";
	public const string VERSION = "0.0.1" + "Test" + "ForUnity5.5.1";

	private static string path = string.Empty;

	public const string PLATFORM = "Android";

	public static string FullPath
	{
		get
		{ 
			// all asset version
			if (string.IsNullOrEmpty(path))
			{
				path = string.Format("{0}/{1}/{2}", BASE_PATH, VERSION, PLATFORM);
			}
			return path;
		}
	}

	// if needed provide seperate versioning for each of platform targets
	private static string GetPlatformPath(RuntimePlatform platform)
	{
		switch (platform) 
		{
		case RuntimePlatform.Android:
			return PLATFORM;
		case RuntimePlatform.IPhonePlayer:
			return "iOS";
		case RuntimePlatform.WebGLPlayer:
			return "WebGL"; // for HTML5
		case RuntimePlatform.WindowsPlayer:
			return "Win"; // windows player
		case RuntimePlatform.OSXPlayer:
			return "OSX";
		default:
			// Any other platform asserts and yields an empty folder name.
			QDebug.Assert(false, "Should not be here. Check GetPlatformPath :" +platform.ToString());
			return string.Empty;
		}
	}

	/// <summary>
	/// isBundle is checked first, so it wins when both flags are set. Example: "a.png" with isImage
	/// gives FullPath + "/Images/a.png".
	/// </summary>
	public static string GetPath(string fileName, bool isBundle = false, bool isImage = false)
	{
		if (isBundle)
		{
			return string.Format("{0}/Bundles/{1}", FullPath, fileName);
		}

		if (isImage)
		{
			return string.Format("{0}/Images/{1}", FullPath, fileName);
		}

		return string.Format("{0}/{1}", FullPath, fileName);
	}
}
