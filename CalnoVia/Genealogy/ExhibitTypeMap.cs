/*
 * Maps file extensions to an exhibit type and a flag, using a case-insensitive table built once
 * when the class is first used. Lookups go through GetExhibitTypeMapItem, which removes a leading
 * dot and falls back to a shared default item. GetExhibitType builds on that lookup, returning a
 * caller-chosen type in place of Unknown. ExhibitTypeMapItem is the immutable record kept for each
 * extension.
 */
using System;
using System.Collections.Generic;

namespace CalnoVia.Genealogy;

/// <summary>
/// The exhibit type map.
/// </summary>
public static class ExhibitTypeMap
{
    #region Private Fields

    /// <summary>
    /// Shared result for any extension not in the table: empty extension, Unknown type and a false
    /// flag, so callers get an item rather than null.
    /// </summary>
    private static readonly ExhibitTypeMapItem defaultExhibitTypeMapItem =
        new(string.Empty, ExhibitType.Unknown, false);

    /// <summary>
    /// The extensions
    /// </summary>
    private static readonly Dictionary<string, ExhibitTypeMapItem> extensions = InitializeExtensions();

    #endregion

    private static Dictionary<string, ExhibitTypeMapItem> InitializeExtensions()
    {
        // The ordinal ignore-case comparer lets "jpg", "JPG" and "Jpg" all find the same entry, so
        // the keys below need only one spelling.
        var map = new Dictionary<string, ExhibitTypeMapItem>(StringComparer.OrdinalIgnoreCase);

        // Map extension to a document type
        AddMapItem(map, new ExhibitTypeMapItem("AVI", ExhibitType.Video, false));
        AddMapItem(map, new ExhibitTypeMapItem("BMP", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("DOC", ExhibitType.Document, true));
        AddMapItem(map, new ExhibitTypeMapItem("DOCX", ExhibitType.Document, true));
        AddMapItem(map, new ExhibitTypeMapItem("GIF", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("HTM", ExhibitType.Text, false));
        AddMapItem(map, new ExhibitTypeMapItem("HTML", ExhibitType.Text, false));
        AddMapItem(map, new ExhibitTypeMapItem("JPEG", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("JPG", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("MOV", ExhibitType.Video, false));
        AddMapItem(map, new ExhibitTypeMapItem("MP3", ExhibitType.Audio, false));
        AddMapItem(map, new ExhibitTypeMapItem("MP4", ExhibitType.Video, false));
        AddMapItem(map, new ExhibitTypeMapItem("OLE", ExhibitType.Document, true));
        AddMapItem(map, new ExhibitTypeMapItem("PCX", ExhibitType.Document, true));
        AddMapItem(map, new ExhibitTypeMapItem("PDF", ExhibitType.Document, false));
        AddMapItem(map, new ExhibitTypeMapItem("PNG", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("TIF", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("TIFF", ExhibitType.Image, true));
        AddMapItem(map, new ExhibitTypeMapItem("TXT", ExhibitType.Text, true));
        AddMapItem(map, new ExhibitTypeMapItem("XLS", ExhibitType.Document, true));
        AddMapItem(map, new ExhibitTypeMapItem("XLSX", ExhibitType.Document, true));
        AddMapItem(map, new ExhibitTypeMapItem("WAV", ExhibitType.Audio, true));

        return map;
    }

    /// <summary>
    /// Gets the exhibit type map item associated with this extension.
    /// </summary>
    public static ExhibitTypeMapItem GetExhibitTypeMapItem(string extension)
    {
        // Keys are stored without a dot, so ".PDF" becomes "PDF". Only one dot is removed, so
        // "..pdf" becomes ".pdf" and misses.
        if (extension.StartsWith('.')) {
            extension = extension[1..];
        }

        // Example: ".jpeg" gives the JPEG item (Image, flag true); "xyz" gives the default item.
        return extensions.TryGetValue(extension, out var item) ? item : defaultExhibitTypeMapItem;
    }

    /// <summary>
    /// Gets the type of the exhibit.
    /// </summary>
    public static ExhibitType GetExhibitType(string extension,
                                             ExhibitType defaultType = ExhibitType.Unknown)
    {
        var item = GetExhibitTypeMapItem(extension);
        // Unknown is treated as "no match", so GetExhibitType("xyz", ExhibitType.Document) returns
        // Document, while "mp3" returns Audio whatever the default is.
        return item.ExhibitType == ExhibitType.Unknown ? defaultType : item.ExhibitType;
    }

    public static void AddMapItem(Dictionary<string, ExhibitTypeMapItem> extensions, ExhibitTypeMapItem item)
    {
        // TryAdd ignores a repeated extension, so the first item added for a key, in any letter
        // case, wins and nothing throws.
        extensions.TryAdd(item.Extension, item);
    }
}

/// <summary>
/// The exhibit type map item.
/// </summary>
public sealed class ExhibitTypeMapItem
{
    #region Public Properties

    public ExhibitType ExhibitType { get; }

    public string Extension { get; }

    public bool IsStandard { get; }

    public ExhibitTypeMapItem(string extension, ExhibitType exhibitType, bool isStandard)
    {
        Extension = extension;
        ExhibitType = exhibitType;
        IsStandard = isStandard;
    }
    #endregion
}
