/*
 * Drives three custom controls from code. A StepList must keep its selected item in view, a
 * TextBoxReadOnly must refuse to become editable or bordered, and icon lists are built from glyph
 * definitions and from a folder of PNG files. The icon checks read static PropertyFontIcons and
 * PropertyIcons lists that these calls fill.
 */
using System.Drawing;
using System.Windows.Forms;
using CalnoVia.Controls;
using CalnoVia.PropertyControls;
using Xunit;

namespace CalnoVia.Tests.UI;

[Collection("UI")]
public class ControlsTests
{
    private sealed class TestStepList : StepList
    {
        /// <summary>
        /// OnMouseClick is protected, so this subclass raises a left click at a point as if the
        /// user had clicked there.
        /// </summary>
        public void ClickAt(int x, int y) => OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    [Fact]
    public void StepList_StepsThroughItems_KeepingTheSelectedOneInView()
    {
        using var form = new Form();
        // Room for one row only (item height 60 plus leading 4).
        var steps = new TestStepList { Size = new Size(200, 64) };
        form.Controls.Add(steps);
        steps.Add("One", "first");
        steps.Add("Two", "second");
        steps.Add("Three", "third");
        form.Show();
        var clicked = new List<int>();
        steps.ItemClicked += (_, index) => clicked.Add(index);

        // With one row visible, selecting item 2 brings it into view, so a click at (10, 10) hits
        // it and reports 2. Selecting 0 scrolls back, and the same point then reports 0.
        steps.SelectedIndex = 2;
        steps.ClickAt(10, 10);
        steps.SelectedIndex = 0;
        steps.ClickAt(10, 10);
        // Past the end is ignored; below -1 clears the selection.
        steps.SelectedIndex = 7;
        Assert.Equal(0, steps.SelectedIndex);
        steps.SelectedIndex = -5;
        Assert.Equal(-1, steps.SelectedIndex);
        Assert.False(steps.Items[0].Selected);
        Assert.Equal([2, 0], clicked);
    }

    [Fact]
    public void TextBoxReadOnly_StaysReadOnlyAndBorderless()
    {
        // The initializer tries to make the box editable and bordered; both settings come back
        // read-only and without a border.
        using var box = new TextBoxReadOnly { ReadOnly = false, BorderStyle = BorderStyle.Fixed3D };
        Assert.True(box.ReadOnly);
        Assert.Equal(BorderStyle.None, box.BorderStyle);
    }

    [Fact]
    public void Icons_GlyphListsFromDefinitions_AndImageFolders()
    {
        // The "settings" context defines one glyph icon, person, and the list icons come out 21 by
        // 17.
        PropertyFontIcons.Initialize(Ui.LoadContext("settings"));
        Assert.Equal(["person"], PropertyFontIcons.ListIcons.Images.Keys.Cast<string>());
        Assert.Equal(new Size(21, 17), PropertyFontIcons.ListIcons.ImageSize);
        Assert.NotNull(PropertyFontIcons.MenuIcons.Images["person"]);

        string folder = Path.Combine(Path.GetTempPath(), "calnovia-icons-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            foreach (string name in new[] { "house", "no-image" })
            {
                using var bitmap = new Bitmap(8, 8);
                bitmap.Save(Path.Combine(folder, name + ".png"));
            }
            // Image file names without extension become keys; the 8 by 8 PNGs are returned at the
            // 16 by 16 size given here, as GetIcon's size shows.
            PropertyIcons.AddIconsLight(folder, 16, 16);
            int house = PropertyIcons.GetIconIndex("house", false);
            Assert.Equal(PropertyIcons.IconsLight.Images.IndexOfKey("house"), house);
            // An unknown key falls back to the default image; dark mode without dark icons uses the light ones.
            Assert.Equal(PropertyIcons.IconsLight.Images.IndexOfKey("no-image"), PropertyIcons.GetIconIndex("castle", true));
            Assert.Equal(new Size(16, 16), PropertyIcons.GetIcon("house", false).Size);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
