/*
 * Checks that ContactInformation saves contact details under the application name and that a new
 * instance reads them back. Saved data goes into a folder named after the application under the
 * roaming application data folder, which the finally block deletes even when an assertion fails.
 * With the made-up value given to FranksConstant, IsValid is false and Date stays empty.
 */
using Xunit;

namespace CalnoVia.Tests.Lib001;

public class LicenceFileTests
{
    [Fact]
    public void ContactInformationSavesLoadsAndRefusesMadeUpKey()
    {
        var appName = "CalnoViaTest" + Guid.NewGuid().ToString("N");
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
        try
        {
            var info = new ContactInformation(appName, "app");
            Assert.Equal(string.Empty, info.FirstName);
            info.FirstName = "Ann";
            info.LastName = "Lee";
            info.EmailAddress = "ann@example.org";
            info.FranksConstant = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY";
            info.Save();

            var loaded = new ContactInformation(appName, "app");
            // Name joins the first and last name with a space.
            Assert.Equal("Ann Lee", loaded.Name);
            Assert.Equal("ann@example.org", loaded.EmailAddress);
            Assert.Equal(string.Empty, loaded.Date);
            Assert.False(loaded.IsValid());
        }
        finally
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
