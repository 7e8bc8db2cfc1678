using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy;

/// <summary>
/// Shows the part count plus the formatted text, so inspecting a Place in the debugger runs the
/// current formatter.
/// </summary>
[DebuggerDisplay("Place, {parts.Count} parts ({Format()})")]
public sealed class Place : IHasNamedParts, IHasExhibits
{
    /// <summary>
    /// Names starting with "@" are kept apart from the plain address-part keys that follow.
    /// </summary>
    public const string kPartFull = "@Full";
    public const string kPartShort = "@Short";
    public const string kPartDetail = "Detail";
    public const string kPartAddressee = "Addressee";
    public const string kPartAddress1 = "Address1";
    public const string kPartAddress2 = "Address2";
    public const string kPartAddress3 = "Address3";
    public const string kPartCity = "City";
    public const string kPartCounty = "County";
    public const string kPartState = "State";
    public const string kPartCountry = "Country";
    public const string kPartPostal = "Postal";
    public const string kPartNote = "Note";
    public const string kPartGeoLink = "gs-geo-link";
    public const string kPartGeoPlace = "gs-geo-place";
    public static readonly IPartsFormat StandardFormatter = new FormatPlaceStandard();

    private readonly NamedParts _parts;
    private IPartsFormat? _formatter;

    /// <summary>
    /// A default Place has ID 0 and sits at index 1 of its event, the same first index the lat/long
    /// constructor uses.
    /// </summary>
    public Place()
        : this(0, 1)
    {
    } // public Place()

    public Place(int id, int eventPlaceIndex)
    {
        _parts = [];
        ID = id;
        EventPlaceIndex = eventPlaceIndex;
        Formatter = StandardFormatter;

        // Start with an empty exhibits, which might never be replaced if there
        // aren't any.  
        Exhibits = [];
    } // public Place(int, int)

    /// <summary>
    /// Setting LatLong through the property also sets HasLatLong; the other constructors leave it
    /// false.
    /// </summary>
    public Place(int id, double latitude, double longitude)
        : this(id, 1) => LatLong = new GeoCoordinate(latitude, longitude);

    public int ID { get; set; }
    public bool HasLatLong { get; private set; }

    public GeoCoordinate LatLong
    {
        get;
        // HasLatLong only ever turns on; nothing here clears it once a coordinate has been set.
        set
        {
            field = value;
            HasLatLong = true;
        } // set
    } // public GeoCoordinate LatLong

    public INamedParts Parts => _parts;

    public Exhibits Exhibits { get; set; }

    /// <summary>
    /// This Place's index within the corresponding Event.
    /// </summary>
    public int EventPlaceIndex { get; private set; }

    /// <summary>
    /// Subsequent Place for this Place.
    /// </summary>
    /// <remarks>
    /// <para>
    /// An Event might have a single Place, which means the Event's
    /// <see cref="Event.Place" /> property will be a single Place instance.
    /// </para><para>
    /// An Event might have many Places, which means the Event's
    /// <see cref="Event.Places" /> property will be a linked-list of Place
    /// instances.
    /// </para><para>
    /// This property points to a subsequent Place for this Place.  The chain is
    /// terminated with a <see langword="null" /> value.
    /// </para>
    /// </remarks>
    public Place? NextPlace { get; set; }

    /// <summary>
    /// Custom place formatter for this account.
    /// </summary>
    /// <remarks>
    /// This is subordinate to formatters, whether customized or not, that belong
    /// to other objects.  This formatter will be used only if another formatter
    /// is not supplied in the same calling context.
    /// </remarks>
    public IPartsFormat Formatter
    {
        // Assigning null restores the shared standard formatter instead of leaving the property
        // null.
        get => _formatter ?? StandardFormatter;

        [param: AllowNull]
        set => _formatter = value;
    } // public IPartsFormat Formatter

    /// <summary>
    /// Compares by reference, so a null or the shared StandardFormatter instance both count as not
    /// custom.
    /// </summary>
    public bool HasCustomFormatter => Formatter != StandardFormatter;

    /// <summary>
    /// Only a note or at least one exhibit counts as information; address parts alone do not.
    /// </summary>
    public bool HasInformation()
    {
        if (!string.IsNullOrEmpty(Parts[kPartNote]))
            return true;

        if (Exhibits.Count > 0)
            return true;

        return false;
    } // public bool HasInformation()

    public string Format(IPartsFormat? placeFormatter = null)
    {
        // The builder goes back to the pool in finally, so the string has to be taken before
        // returning.
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, placeFormatter).ToString();
        } // try
        finally
        {
            StringBuilderPool.Return(sb);
        } // finally
    } // public string Format(IPartsFormat?)

    /// <summary>
    /// A formatter passed in wins over this Place's own, matching the rule in the Formatter
    /// remarks.
    /// </summary>
    public StringBuilder Format(StringBuilder sb, IPartsFormat? placeFormatter = null) =>
        (placeFormatter ?? Formatter).Format(sb, _parts);

    public string Format(IUsedParts usedParts)
    {
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            // Only the template formatter can report which parts it used; any other formatter
            // leaves usedParts untouched.
            if (Formatter is FormatPlaceTemplate formatter)
                formatter.Format(sb, _parts, usedParts);
            else
                Formatter.Format(sb, _parts);

            return sb.ToString();
        } // try
        finally
        {
            StringBuilderPool.Return(sb);
        } // finally
    } // public string Format(IUsedParts)

    /// <summary>
    /// Address1 always counts; Detail counts only when noDetail is false.
    /// </summary>
    public bool HasAtPart(bool noDetail) => _parts.ContainsKey(kPartAddress1) ||
        (!noDetail && _parts.ContainsKey(kPartDetail));

    public override string ToString() => Format();

    public void Show(StringBuilder sb)
    {
        // The Event that uses this Place will already show the place index and
        // display offsetting space.
        sb.Append($" Place{EventPlaceIndex}: ID={ID} ");

        // Lat/long of exactly 0,0 is taken as unset and skipped, so a real point at 0,0 is never
        // shown.
        _parts.Show(sb).AppendLine();

        // Only display this if it looks plausible
        if (LatLong.Latitude != 0.0 || LatLong.Longitude != 0.0)
            sb.Append("  ").AppendLine(LatLong.ToString());

        Exhibits.Show(sb, "Place" + EventPlaceIndex.ToString(), "  ");
    } // public void Show(StringBuilder)

    /// <summary>
    /// Walks the NextPlace chain from this Place onward, so earlier Places in the chain are not
    /// searched; returns null when no index matches.
    /// </summary>
    public Place? GetPlaceByIndex(int eventPlaceIndex)
    {
        Place? place = this;
        while (place != null)
        {
            if (place.EventPlaceIndex == eventPlaceIndex)
                return place;
            place = place.NextPlace;
        } // while

        return null;
    } // public Place? GetPlaceByIndex(int)

    public string GetContextString() => $"Place #{ID}: {Format()}";

    /// <summary>
    /// Drops empty and whitespace-only pieces and re-joins the rest with ", ", e.g. " Leeds, ,UK "
    /// becomes "Leeds, UK".
    /// </summary>
    public static string GetCleanedPlace(ReadOnlySpan<char> placeString)
    {
        // Presizes the pooled builder to the input length rounded up to a multiple of 16, e.g. 21
        // chars asks for 32.
        StringBuilder sb = StringBuilderPool.Get(placeString.Length.RoundUpToMultiple(16));
        try
        {
            foreach (Range part in placeString.Split(','))
            {
                ReadOnlySpan<char> span = placeString[part].Trim();
                if (span.Length > 0)
                {
                    sb.Append(span);
                    sb.Append(", ");
                } // if
            } // foreach

            // The check stops the trim from running when nothing was appended, so an all-empty
            // input returns an empty string.
            if (sb.Length > 2)
                sb.Length -= 2; // Remove ", "

            return sb.ToString();
        } // try
        finally
        {
            StringBuilderPool.Return(sb);
        } // finally
    } // public static string GetCleanedPlace(ReadOnlySpan<char>)
} // public sealed class Place
