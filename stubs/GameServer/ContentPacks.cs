// Stand-in for the game's content pack host (the CDN the client names): the bundle manifest and the packs it lists.
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The manifest (data/content_packs.json: a version and each pack's name and version) served as
    /// BundleVersionManifest.xml, and each pack as a small file naming itself and its version.
    /// Publish changes a pack and raises the manifest's version, as a new release would.
    /// </summary>
    public class ContentPacks
    {
        readonly JObject m_manifest;

        public ContentPacks(string dataDir)
        {
            m_manifest = JObject.Parse(System.IO.File.ReadAllText(Path.Combine(dataDir, "content_packs.json")));
        }

        public int Version { get { return (int)m_manifest["version"]; } }

        public void Publish(string bundleName, int version)
        {
            JArray packs = (JArray)m_manifest["packs"];
            JObject pack = packs.Cast<JObject>().FirstOrDefault(p => (string)p["bundleName"] == bundleName);
            if (pack == null)
            {
                pack = new JObject { ["bundleName"] = bundleName };
                packs.Add(pack);
            }
            pack["version"] = version;
            m_manifest["version"] = Version + 1;
        }

        /// <summary>The file at the end of a content path: the manifest, a listed pack (under Bundles/), else null.</summary>
        public byte[] Get(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (name == "BundleVersionManifest.xml")
                return Encoding.UTF8.GetBytes(ManifestXml());
            JObject pack = ((JArray)m_manifest["packs"]).Cast<JObject>().FirstOrDefault(p => (string)p["bundleName"] == name);
            if (pack == null || !path.Contains("/Bundles/"))
                return null;
            return Encoding.UTF8.GetBytes("pack " + name + " v" + (int)pack["version"]);
        }

        string ManifestXml()
        {
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<BundleVersionManifest>\n");
            xml.Append("  <version>").Append(Version).Append("</version>\n");
            xml.Append("  <clearCacheOnVersionChange>false</clearCacheOnVersionChange>\n");
            foreach (JObject pack in (JArray)m_manifest["packs"])
                xml.Append("  <bundleVersion><bundleName>").Append((string)pack["bundleName"]).Append("</bundleName><version>")
                   .Append((int)pack["version"]).Append("</version></bundleVersion>\n");
            xml.Append("</BundleVersionManifest>\n");
            return xml.ToString();
        }
    }
}
