/*
 * Loads EXIF tag descriptions from an XML file into a dictionary keyed by tag id when constructed,
 * then answers lookups from it, mapping unknown ids to one shared placeholder.
 */
using CalnoVia.Xml;
using System;
using System.Collections.Generic;
using System.Xml;

namespace CalnoVia.Imaging
{
    public sealed class ExifTagDescriptions
    {
        public ExifTagDescriptions(string pathToExifTagsDocument)
        {
            tags = [];
            unknownTag = new ExifTagDescription { Key = "(unrecognized)" };

            XmlDocument tagsDoc = new XmlDocument();
            tagsDoc.Load(pathToExifTagsDocument);

            // Only tag elements whose ifd child is Image, Photo or Iop are read.
            XmlNodeList tagElements = tagsDoc.GetNodeList("tags/tag[ifd='Image' or ifd='Photo' or ifd='Iop']");
            foreach (XmlElement tagElement in tagElements)
            {
                try
                {
                    var tag = new ExifTagDescription
                    {
                        Id = int.Parse(tagElement.GetChildValue("id", "")),
                        Key = tagElement.GetChildValue("key", ""),
                        Type = tagElement.GetChildValue("type", ""),
                    };
                    // TryAdd keeps the first element for a repeated id and silently ignores later
                    // ones.
                    tags.TryAdd(tag.Id, tag);
                }
                catch (Exception ex)
                {
                    // Any failure, such as an id that int.Parse rejects, aborts the whole load and
                    // carries the offending element's text.
                    throw new Exception($"Exception processing {tagElement.Beautify()}", ex);
                }
            }
        }

        public ExifTagDescription GetTagDescriptionById(int id)
        {
            if (tags.TryGetValue(id, out var value))
            {
                return value;
            }
            return unknownTag;
        }

        private readonly Dictionary<int, ExifTagDescription> tags;
        private readonly ExifTagDescription unknownTag;
    }
}
