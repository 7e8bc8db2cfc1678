/*
 * Checks image exhibits and tag-type loading against real files. The image test writes a PNG into
 * a fresh temporary folder, reads back its size, the date in its file name and a crop, then
 * deletes the folder. The tag-type test registers two types in the static Database, lets
 * TagTypeLoader read the tag types file beside the test binaries, and checks the groups, roles,
 * templates and data lists that result. The collection attribute keeps this class from running
 * alongside other tests that fill the static Database.
 */
using System.Drawing.Imaging;
using CalnoVia.Genealogy;
using CalnoVia.Properties;
using CalnoVia.Utility;
using Xunit;

namespace CalnoVia.Tests.Genealogy;

[Collection("Genealogy database")]
public class ExhibitsAndTagTypesTests
{
    [Fact]
    public void ImageExhibit_ReadsTheImageAndGivesAnHtmlImage()
    {
        // A random folder name keeps runs apart; the finally block removes it with everything in
        // it.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        try
        {
            // The file name begins with a date, which the exhibit reads as its Date.
            string path = Path.Combine(folder, "1900-05-17 wedding.png");
            using (var bitmap = new Bitmap(40, 30))
                bitmap.Save(path, ImageFormat.Png);

            var exhibit = new ImageExhibit { IsExternal = true, FilePath = path, Title = "The wedding" };
            Assert.Equal((40, 30), (exhibit.Width(), exhibit.Height()));
            Assert.Equal("17 May 1900", exhibit.Date.Format());

            // The expected 20 by 10 size matches inclusive spans of 10 to 29 and 5 to 14.
            exhibit.ParseCropIndices("5,10,14,29".AsSpan());
            var html = exhibit.ToHtmlImage(ImageCaptionPreference.FavorImageFile);
            Assert.Equal((20, 10), (html.Width, html.Height));
            Assert.Equal("The wedding", html.Caption);

            // A missing file gives a width of zero and FileExists false instead of throwing.
            var missing = new ImageExhibit { IsExternal = true, FilePath = Path.Combine(folder, "gone.jpg") };
            Assert.Equal(0, missing.Width());
            Assert.False(missing.FileExists());

            // The first image of a record becomes its preferred (primary) image.
            var exhibits = new Exhibits();
            exhibits.Add(missing, null);
            exhibits.Add(exhibit, null);
            exhibits.SetPrimary();
            // The absent file still counts, because it was added first.
            Assert.True(missing.IsPrimary.IsTrue());
            Assert.False(exhibit.IsPrimary.IsTrue());
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TagTypes_LoadFromTheTagTypesFile()
    {
        // The loader needs a database path and site language in the property file; FolderSet
        // points it at the test output folder.
        var definitions = new PropertyDefinitions();
        var file = new PropertyFile(definitions);
        file.SetPropertyValue(file.DocumentElement!, "database.database", Path.Combine(Path.GetTempPath(), "family.ged"));
        file.SetPropertyValue(file.DocumentElement!, "language.site-language", "en-GB");
        var pc = new PropertiesContext(definitions, file) { FolderSet = new FolderSet(AppContext.BaseDirectory) };
        Database.Clear();
        // Birth starts in the Other group, so the later assert shows the loader moving it to
        // Birth.
        Database.TagTypes.AddTagType(new GenTagType("Birth", TagGroup.Other));
        Database.TagTypes.AddTagType(new GenTagType("Baptism-LDS", TagGroup.Baptism));

        TagTypeLoader.LoadTagTypeProperties(pc);

        GenTagType birth = Database.TagTypes.GetTagTypeByName("Birth");
        Assert.Equal(TagGroup.Birth, birth.Group);
        Assert.Equal(["principal", "witness"], birth.Roles.Keys.OrderBy(k => k));
        Assert.Equal("[P] was born[D][L][STOP]", ((RoleTemplate)birth.Roles["principal"].AllTemplate).Template);
        // This type was never added by the test, so the loader also creates types found only in
        // the file.
        Assert.Equal(TagGroup.Marriage, Database.TagTypes.GetTagTypeByKey("db.tag-type-marriage").Group);
        // An alias takes its label from the file and its roles from the type it stands for.
        GenTagType lds = Database.TagTypes.GetTagTypeByName("Baptism-LDS");
        Assert.Equal("Baptism (LDS)", lds.Label);
        Assert.Same(Database.TagTypes.GetTagTypeByName("Baptism").Roles, lds.Roles);
        // The loader also fills data lists in the properties context under its own group keys.
        Assert.Contains(pc.GetDataList(TagTypeLoader.TagNameTypesGroupKey), item => item.Text == "Name");
        Assert.Equal(["db.tag-type-familysectionnote", "db.tag-type-narrativechildren"], pc.GetDataList(TagTypeLoader.TagFamilySectionNoteGroupKey).Select(i => i.Key));
        // A group name that is not known falls back to Other.
        Assert.Equal(TagGroup.Other, GenTagType.GetTagGroup("Vital"));
    }
}
