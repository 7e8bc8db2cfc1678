/*
 * Writes a TMG project into one folder: a short PJC text file and one dBASE table per entry in
 * Layouts, each through DbfWriter. Tests pass a dictionary keyed by table suffix, whose rows list
 * values in that layout's column order, then hand PjcPath to Project. Each Write call overwrites
 * the PJC and writes every table again.
 */
namespace CalnoVia.Tests.TMG;

/// <summary>
/// Writes a small TMG project for the tests: "&lt;dir&gt;/t__.PJC" and the tables the loader opens,
/// with the column layout of the TMG row classes. Tables not given rows are written empty.
/// </summary>
internal sealed class TmgProjectWriter
{
    /// <summary>
    /// Each column is NAME:TYPE with an optional width: DSNAME:C30 is 30 characters, DSID:N3 a
    /// three-digit number, and I, L, D and M columns have no width. The key becomes part of the
    /// file name, so "$" is written to t_$.dbf.
    /// </summary>
    public static readonly Dictionary<string, string> Layouts = new()
    {
        ["$"] = "DSID:N3 PER_NO:I REF_ID:I REFERENCE:C20 SEX:C1 LIVING:C1 BIRTHORDER:C2 MULTIBIRTH:C1 ADOPTED:C1 ANCE_INT:C1 DESC_INT:C1 LAST_EDIT:D FLAG1:C1",
        ["C"] = "DSID:N3 FLAGLABEL:C20 FLAGFIELD:C10 FLAGVALUE:C20 SEQUENCE:N3 DESCRIPT:C20 ACTIVE:L",
        ["D"] = "DSID:N3 DSNAME:C30 DSLOCATION:C30 DCOMMENT:M NAMESTYLE:N5 PLACESTYLE:N5",
        ["E"] = "DSID:N3 EPER:I GNUM:I ROLE:C5 PRIMARY:L SEQUENCE:N5 WITMEMO:M WSENTENCE:M NAMEREC:I",
        ["F"] = "DSID:N3 CHILD:I PARENT:I PTYPE:I PNOTE:M RECNO:I PRIMARY:L",
        ["G"] = "DSID:N3 ETYPE:I PER1:I PER2:I EDATE:C30 SRTDATE:C30 PLACENUM:I EFOOT:M RECNO:I SENTENCE:M",
        ["I"] = "DSID:N3 RLTYPE:C1 RLNUM:I IFILENAME:C60 DESCRIPT:M PRIMARY:L IDEXHIBIT:I CAPTION:C60 SORTEXH:I",
        ["M"] = "DSID:N3 MAJNUM:I REF_ID:I TITLE:M TYPE:N5 TEXT:M INFO:M FFORM:M SFORM:M BFORM:M CUSTTYPE:I SUBJECTID:I COMPILERID:I EDITORID:I SPERNO:I SPERNO2:I ABBREV:C50",
        ["N"] = "DSID:N3 NPER:I ALTYPE:I NDATE:C30 SNDATE:C30 PRIMARY:L NNOTE:M STYLEID:N5 RECNO:I SENTENCE:M INFERGIVEN:L INFERSURN:L",
        ["ND"] = "UID:I VALUE:C50",
        ["NPT"] = "DSID:N3 ID:I TYPE:N3 VALUE:C30 SYSTEM:L",
        ["NPV"] = "DSID:N3 UID:I TYPE:N3 ID:I RECNO:I",
        ["P"] = "DSID:N3 RECNO:I STYLEID:N5 COMMENT:M SHORTPLACE:C50",
        ["PD"] = "UID:I VALUE:C50",
        ["PPT"] = "DSID:N3 ID:I TYPE:N3 VALUE:C30 SYSTEM:L",
        ["PPV"] = "DSID:N3 UID:I TYPE:N3 ID:I RECNO:I",
        ["R"] = "DSID:N3 NAME:C50 RECNO:I REF_ID:I ADDRESS:I RNOTE:M RPERNO:I",
        ["S"] = "DSID:N3 STYPE:C1 REFREC:I MAJSOURCE:I SUBSOURCE:M SEQUENCE:N5 CITMEMO:M EXCLUDE:L RECNO:I CITREF:C20",
        ["A"] = "DSID:N3 RULESET:N3 SOURTYPE:N5 TRANS_TO:N5 NAME:C50 FOOT:M SHORT:M BIB:M CUSTFOOT:M CUSTSHORT:M CUSTBIB:M PRIMARY:L",
        ["U"] = "DSID:N3 ELEMENT:C30 GROUPNUM:N3",
        ["ST"] = "DSID:N3 STYLEID:I STYLENAME:C30 ST_DISPLAY:M ST_OUTPUT:M GROUP:C1 SRNAMESORT:M SRNAMEDISP:M GVNAMESORT:M GVNAMEDISP:M OTHERDISP:M",
        ["T"] = "DSID:N3 ACTIVE:L ETYPENUM:I ORIGETYPE:I ADMIN:N3 ETYPENAME:C30 GEDCOM_TAG:C10 TSENTENCE:M ABBREV:C10 WITDISP:L PASTTENSE:C30 PRINROLE:L WITROLE:L PROPERTIES:M",
        ["W"] = "DSID:N3 MNUMBER:I RNUMBER:I REFERENCE:C20 PRIMARY:L",
    };

    public TmgProjectWriter(string directory) => Directory = directory;

    public string Directory { get; }

    /// <summary>
    /// The PJC and the tables share the "t_" prefix: t__.PJC for the project and t_&lt;key&gt;.dbf
    /// for each table.
    /// </summary>
    public string PjcPath => Path.Combine(Directory, "t__.PJC");

    public void Write(Dictionary<string, object?[][]> rows, string pjcVersion = "11.0")
    {
        // A [Stamp] section with PjcVersion and an [Advanced] section with SourceRule=3, the same
        // ruleset number the tests' "A" rows carry.
        File.WriteAllText(PjcPath, $"[Stamp]\r\nPjcVersion={pjcVersion}\r\n[Advanced]\r\nSourceRule=3\r\n");
        // The loop runs over Layouts, not over the given rows, so rows under a key that Layouts
        // lacks are never written.
        foreach (var layout in Layouts)
            DbfWriter.Write(Path.Combine(Directory, "t_" + layout.Key + ".dbf"), layout.Value,
                rows.TryGetValue(layout.Key, out var tableRows) ? tableRows : []);
    }
}
