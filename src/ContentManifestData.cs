/*
 * Maps the content manifest XML for the XmlSerializer. The tree runs from the platform (android or
 * ios) to the quality (hd or normal) to the language (fr, es, en).
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// One downloadable item, with the URL it comes from and an integer version number.
/// </summary>
public class ContentValueData {
    [XmlElement("URL")]
    public string url;

    [XmlElement("Version")]
    public int version;
}

public class ContentLocalizedData {
    /// <summary>
    /// Each language list is a wrapper element holding repeated ContentValueData items.
    /// </summary>
    [XmlArray("fr"), XmlArrayItem("ContentValueData")]
    public List<ContentValueData> fr;

    [XmlArray("es"), XmlArrayItem("ContentValueData")]
    public List<ContentValueData> es;

    [XmlArray("en"), XmlArrayItem("ContentValueData")]
    public List<ContentValueData> en;
}

public class ContentDeviceData {
    [XmlElement("hd")]
    public ContentLocalizedData hd;

    [XmlElement("normal")]
    public ContentLocalizedData normal;
}


[XmlRoot("ContentManifestData")]
public class ContentManifestData {
    [XmlElement("android")]
    public ContentDeviceData android;

    [XmlElement("ios")]
    public ContentDeviceData ios;
}
