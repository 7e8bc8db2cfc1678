using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace CalnoVia.Genealogy;

/// <summary>
/// Class Family.
/// </summary>
public sealed class Family : IHasExhibits
{
    #region Private Fields

    /// <summary>
    /// The exhibits
    /// </summary>
    private Exhibits? exhibits;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Family"/> class.
    /// </summary>
    public Family(int id)
    {
        ID = id;
        Participants = new Participants();
        // Stays Unassigned until AssignSortDate finds a usable date.
        SortDate = GenDateRange.Unassigned;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Exhibits related to this Family
    /// </summary>
    public Exhibits Exhibits
    {
        [DebuggerStepThrough]
        get => exhibits ??= new Exhibits();
    }

    /// <summary>
    /// The id
    /// </summary>
    public int ID { [DebuggerStepThrough] get; private set; }

    /// <summary>
    /// Gets or sets the marriage.
    /// </summary>
    /// <value>The marriage.</value>
    public TagEvent? Marriage
    {
        [DebuggerStepThrough]
        get;

        set;
    }
    /// <summary>
    /// Gets or sets the participants.
    /// </summary>
    /// <value>The participants.</value>
    public Participants Participants
    {
        [DebuggerStepThrough]
        get;

        set;
    }

    /// <summary>
    /// Gets the sort date.
    /// </summary>
    public GenDateRange SortDate
    {
        [DebuggerStepThrough]
        get;

        private set;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Determines the date for the 'person' sort order
    /// </summary>
    public void AssignSortDate()
    {
        // (1) assign base on marriage date
        if (Marriage?.SortDate != null) {
            // MinNotUnassigned takes the earliest of the marriage date and the primary children's
            // birth dates. Calling this again never moves the date later.
            SortDate = GenDateRange.MinNotUnassigned(SortDate, Marriage.SortDate);
        }

        // (2) assign based on child birth date
        Participants.SortByBirth();
        foreach (var participant in Participants) {
            if (participant is { IsChild: true, IsPrimary: true }) {
                if (participant.Person.Birth?.SortDate != null) {
                    SortDate = GenDateRange.MinNotUnassigned(SortDate, participant.Person.Birth.SortDate);
                }
            }
        }
    }

    public void AssignSortDate(GenDateRange date)
    {
        SortDate = date;
    }

    /// <summary>
    /// Shows the specified string builder.
    /// </summary>
    /// <param name="sb">The string builder.</param>
    public void Show(StringBuilder sb)
    {
        sb.AppendLine().Append("Family:");
        sb.AppendLine();

        Participants.Show(sb);
        Exhibits.Show(sb, "Family", "  ");
    }

    /// <summary>
    /// Compares the sort date.
    /// </summary>
    /// <param name="f1">The f1.</param>
    /// <param name="f2">The f2.</param>
    /// <returns>System.Int32.</returns>
    public static int CompareSortDate(Family f1, Family f2)
    {
        return f1.SortDate.CompareTo(f2.SortDate);
    }
    #endregion
}
