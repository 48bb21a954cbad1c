/*
 * Serializable record pairing a bundle name with an integer version, both mapped to XML elements.
 */
using UnityEngine;

using System;
using System.Xml;
using System.Xml.Serialization;



[Serializable]
public class BundleVersion
{


    [XmlElement("bundleName")]
	public string bundleName;

	[XmlElement("version")]
	public int version;

    public BundleVersion ()
	{

	}
}
