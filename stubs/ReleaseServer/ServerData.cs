// Stand-in for the release server: its data, read from data/releaseserver.xml and the document
// files beside it. Sizes come from the files, everything else from the data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ReleaseServer
{
    public class ServerData
    {
        public string Folder { get; private set; }
        public int SessionMinutes { get; private set; }
        public List<Station> Stations { get; private set; }
        public List<Operator> Operators { get; private set; }
        public List<Release> Releases { get; private set; }

        public static ServerData Load(string folder)
        {
            XElement root = XDocument.Load(Path.Combine(folder, "releaseserver.xml")).Root;
            Func<string, long> size = name => new FileInfo(Path.Combine(folder, name)).Length;
            return new ServerData
            {
                Folder = folder,
                SessionMinutes = (int)root.Attribute("sessionminutes"),
                Stations = root.Element("stations").Elements("station").Select(s => new Station
                {
                    Code = (string)s.Attribute("code"),
                    Name = (string)s.Attribute("name"),
                    Tag = (string)s.Attribute("tag"),
                    Partner = (string)s.Attribute("partner"),
                    PriceBW = (string)s.Attribute("pricebw"),
                    PriceColor = (string)s.Attribute("pricecolor"),
                    Tou = (string)s.Attribute("tou")
                }).ToList(),
                Operators = root.Element("operators").Elements("operator").Select(o => new Operator
                {
                    Email = (string)o.Attribute("email"),
                    Password = (string)o.Attribute("password")
                }).ToList(),
                Releases = root.Element("releases").Elements("release").Select(r => new Release
                {
                    Code = (string)r.Attribute("code"),
                    Service = (string)r.Attribute("service"),
                    Display = (string)r.Attribute("display"),
                    Created = new DateTimeOffset(DateTime.Parse((string)r.Attribute("created"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal)).ToUnixTimeMilliseconds(),
                    Documents = r.Elements("document").Select(d => new Document
                    {
                        Name = (string)d.Attribute("name"),
                        Mime = (string)d.Attribute("mime"),
                        Pages = (long)d.Attribute("pages"),
                        Status = (string)d.Attribute("status"),
                        Size = size((string)d.Attribute("name")),
                        Thumb = (string)d.Attribute("thumb"),
                        Files = d.Elements("file").Select(f => new DocumentFile
                        {
                            Id = (long)f.Attribute("id"),
                            Name = (string)f.Attribute("name"),
                            Mime = (string)f.Attribute("mime"),
                            Pages = (long)f.Attribute("pages"),
                            Status = (string)f.Attribute("status"),
                            StatusDesc = (string)f.Attribute("statusdesc"),
                            Size = size((string)f.Attribute("name"))
                        }).ToList()
                    }).ToList()
                }).ToList()
            };
        }
    }

    /// <summary>
    /// A station known by its activation code. Activated and Accepted (terms of use) change as the
    /// station is activated, confirmed or declined.
    /// </summary>
    public class Station
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Tag { get; set; }
        public string Partner { get; set; }
        public string PriceBW { get; set; }
        public string PriceColor { get; set; }
        public string Tou { get; set; }
        public bool Activated { get; set; }
        public bool Accepted { get; set; }
    }

    public class Operator
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class Release
    {
        public string Code { get; set; }
        public string Service { get; set; }
        public string Display { get; set; }
        /// <summary>
        /// Millis since 1970-01-01 UTC
        /// </summary>
        public long Created { get; set; }
        public List<Document> Documents { get; set; }
    }

    /// <summary>
    /// An uploaded document (Name is its file) with its thumbnail and the files made from it.
    /// </summary>
    public class Document
    {
        public string Name { get; set; }
        public string Mime { get; set; }
        public long Pages { get; set; }
        public string Status { get; set; }
        public long Size { get; set; }
        public string Thumb { get; set; }
        public List<DocumentFile> Files { get; set; }
    }

    public class DocumentFile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Mime { get; set; }
        public long Pages { get; set; }
        public string Status { get; set; }
        public string StatusDesc { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Counted by the server as the file is fetched
        /// </summary>
        public int Downloads { get; set; }
    }
}
