/*
 * Builds Place objects from the project's place table in three ordered passes. First, each row
 * becomes a Place with its Note and @Short parts. Next, the project fills in the other part
 * values. Last, raw coordinates are parsed and place-style formatters are attached. The last pass
 * reads the RawLatLong part, which the first pass never sets, so the order of the calls in Convert
 * matters.
 */
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using static CalnoVia.TMG.Memo;

namespace CalnoVia.TMG;

public sealed class PlaceConverter {
    private const string kLatLongPart = "LatLong";
    private const string kRawLatLongPart = "RawLatLong";

    private readonly Project _project;
    private readonly PrinterCodes _codes;

    public Place this[int id] => Places[id];

    public IndexById<Place> Places { get; private set; }

    internal PlaceConverter(Project project) {
        _project = project;
        // Place text runs through printer-code conversion using the punctuation rules for the
        // project's sentence culture.
        _codes = new PrinterCodes(PunctuationHandlerFactory.GetHandler(project.SentenceCultureCode));
        // Sized one past the table's highest ID so that the highest place ID is a usable slot.
        Places = new IndexById<Place>(project.PlaceTable.HighestID + 1);
    }

    internal void Convert() {
        ConvertPlaces();
        _project.LoadPlacePartValues(Places);
        AssignStylesAndLatLong();
    }

    private void ConvertPlaces() {
        foreach (var row in _project.PlaceTable) {
            ConvertPlace(row);
        }
    }

    private void ConvertPlace(TmgPlaceRow row) {
        var place = new Place(row.ID, 1);
        // The place is added before its parts are filled; GetPart comes from the static import of
        // Memo.
        Places.AddItem(place, place.ID);

        GetPart(_codes, place.Parts, "Note", row.Comment, _project);
        GetPart(_codes, place.Parts, "@Short", row.ShortPlace, _project);
    }

    private void AssignStylesAndLatLong() {
        var parser = new Parser();
        IndexById<FormatPlaceTemplate> formatters = GetFormatters(parser);
        foreach (var place in Places) {
            // Only places whose raw coordinate part holds text are parsed.
            if (place.Parts[kRawLatLongPart].Length > 0) {
                SetGeoCoordinates(place);
            }
            if (_project.UsePlaceStyle) {
                // A style ID with no matching 'P' style gives a null formatter through
                // GetItemOrNull.
                place.Formatter = formatters.GetItemOrNull(GetStyleID(place));
            }
        }
    }

    private IndexById<FormatPlaceTemplate> GetFormatters(Parser parser) {
        // Styles of any other type count as -1 in the Max, so with no 'P' styles at all the index
        // capacity is 0.
        var formatters = new IndexById<FormatPlaceTemplate>(_project.StyleTable.Max(style => style.TypeCode == 'P' ? style.ID : -1) + 1);
        string[] partNames = _project.GetStandardPlacePartNames();
        foreach (var style in _project.StyleTable) {
            if (style.TypeCode == 'P') {
                // Maps this style's labels onto the standard place part names before the template
                // is built.
                NameAlias map = Project.GetPartMap(style.Name, style.Labels, partNames);
                formatters.AddItem(new FormatPlaceTemplate(parser, map, style.OutputTemplate, style.Name), style.ID);
            }
        }
        return formatters;
    }

    private static void SetGeoCoordinates(Place place) {
        string raw = place.Parts[kRawLatLongPart];
        // A leading escaped minus sign loses its backslash, so "\-33.9,18.4" becomes "-33.9,18.4".
        if (raw.StartsWith("\\-")) {
            raw = raw[1..];
        }
        // Splits at the first comma: latitude is the text before it, longitude the text after it,
        // and the third value is ignored.
        var (latitude, longitude, _) = raw.SplitAt(',');
        // If either value fails to parse, the method returns and leaves both parts untouched, so
        // the raw text stays in place.
        if (!GeoCoordinate.TryParseCoordinate(latitude, out double latitudeValue)) {
            return;
        }
        if (!GeoCoordinate.TryParseCoordinate(longitude, out double longitudeValue)) {
            return;
        }
        place.LatLong = new GeoCoordinate(latitudeValue, longitudeValue);
        // Both coordinate parts are cleared only after a successful parse, so the coordinate is no
        // longer also held as part text.
        place.Parts[kLatLongPart] = string.Empty;
        place.Parts[kRawLatLongPart] = string.Empty;
    }

    private int GetStyleID(Place place) {
        // The table is indexed by the place's own ID, because each Place was created from row.ID.
        var tmgPlace = _project.PlaceTable[place.ID];
        return tmgPlace.StyleID;
    }
}
