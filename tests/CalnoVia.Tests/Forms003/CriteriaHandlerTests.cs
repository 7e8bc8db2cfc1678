using System.Windows.Forms;
using CalnoVia.Genealogy;
using CalnoVia.PropertyControls;
using CalnoVia.Tests.Genealogy;
using CalnoVia.Tests.UI;
using Xunit;
using static CalnoVia.Tests.Forms003.Forms;

namespace CalnoVia.Tests.Forms003;

/// <summary>
/// The criteria dialog handlers, loaded by the name their group gives, set the term's title from
/// the values edited in the property editor.
/// </summary>
[Collection("UI")]
public class CriteriaHandlerTests
{
    [Fact]
    public void OperatorComparandTerms_TitleFollowsTheEdits()
    {
        // Keys made from the group key; the operator shows its display name, a part above 1 its number.
        var pc = Context("criteria-tag-note");
        using (FormPropertyEditor form = Open(pc))
        {
            Type(form, "criteria-tag-note.comparand", "mill");
            Choose(form, "criteria-tag-note.operator", "starts with");
            Type(form, "criteria-tag-note.part-number", "2");
            // Value is what the editor row shows. Stored reads the property file, so this checks
            // that the title is written there too.
            Assert.Equal("Note 2 starts with mill", Value(form, "item.title"));
            Assert.Equal("Note 2 starts with mill", Stored(pc, "item.title"));
            Ui.Click(form, "buttonOk");
        }

        // Fixed keys, each read by its enum name.
        using (FormPropertyEditor form = Open(Context("criteria-tag-name-part")))
        {
            Choose(form, "criteria-tag-name-part.part", "Given");
            Type(form, "criteria-tag-name-part.comparand", "Ann");
            Assert.Equal("Given is Ann", Value(form, "item.title"));
            Ui.Click(form, "buttonOk");
        }
    }

    [Fact]
    public void DateTerm_TitleByOperator_SavesOnlyWithTheValuesItNeeds()
    {
        using FormPropertyEditor form = Open(Context("criteria-tag-date"));
        Button ok = Ui.Named<Button>(form, "buttonOk");
        // A new date term has no value yet, so OK starts disabled.
        Assert.False(ok.Enabled);
        Type(form, "criteria.date-value1", "1850");
        Assert.Equal("Birth before 1850", Value(form, "item.title"));
        Assert.True(ok.Enabled);

        Choose(form, "criteria.date-operator", "between");
        // "between" also needs the second value, so OK is disabled again until it is typed.
        Assert.False(ok.Enabled);
        Type(form, "criteria.date-value2", "1860");
        Assert.Equal("Birth between 1850-1860", Value(form, "item.title"));
        Assert.True(ok.Enabled);

        Choose(form, "criteria.date-operator", "in the last");
        Type(form, "criteria.date-count", "3");
        Assert.Equal("Birth in the last 3 years", Value(form, "item.title"));
        Choose(form, "criteria.date-operator", "is empty");
        Assert.Equal("Birth is empty", Value(form, "item.title"));
        // "is empty" takes no value in its title, and OK stays enabled.
        Assert.True(ok.Enabled);
        Ui.Click(form, "buttonOk");
    }

    [Fact]
    public void AgeTerm_TitleSetOnOpenAndOnEachEdit()
    {
        var pc = Context("criteria-person-age");
        using FormPropertyEditor form = Open(pc);
        // The title is already set on open, before any edit.
        Assert.Equal("Age earliest <= 100", Value(form, "item.title-viewonly"));
        Ui.Find<CheckBox>(Row(form, "criteria.allow-approximate")).Single().Checked = true;
        Choose(form, "criteria.operator-numeric", ">=");
        Assert.Equal("Age Approximate earliest >= 100", Value(form, "item.title-viewonly"));
        Assert.Equal("Age Approximate earliest >= 100", Stored(pc, "item.title-viewonly"));
        Ui.Click(form, "buttonOk");
    }

    [Fact]
    public void SourceNumberTerm_NewTermGetsTheEqualToOperator()
    {
        var pc = Context("criteria-source-number");
        using FormPropertyEditor form = Open(pc);
        Type(form, "criteria-source-number.source-number", "5");
        // Only the number was typed, yet the stored operator is equal-to.
        Assert.Equal("equal-to", Stored(pc, "criteria-source-number.operator"));
        Assert.Equal("Source number = 5", Value(form, "item.title"));
        Ui.Click(form, "buttonOk");
    }

    [Fact]
    public void PersonTerm_TitleNamesThePersonOfTheId()
    {
        // The person is added before the editor opens; the handler names the person of the typed
        // ID from this tree.
        var tree = new Tree();
        tree.Person(12, 'F', "Jane", "Doe");
        tree.Finish();
        using FormPropertyEditor form = Open(Context("criteria-person-id"));
        Type(form, "item.id", "12");
        // The title begins with a space, as the handler gives it.
        Assert.Equal(" = Person #12 (Jane Doe)", Value(form, "item.title"));
        Choose(form, "criteria-person-id.operator", "<");
        Assert.Equal(" < Person #12 (Jane Doe)", Value(form, "item.title"));
        // An ID nobody has still gets a title, with "?" for the name.
        Type(form, "item.id", "40");
        Assert.Equal(" < Person #40 (?)", Value(form, "item.title"));
        Ui.Click(form, "buttonOk");
    }
}
