/*
 * Holds a user's name, email, a date and a key value. These are read from a tab-separated .lic
 * file under the user's ApplicationData folder on construction and written back by Save. IsValid
 * passes the key value and a string built from the other fields to SimpleSerial.ValidateKey.
 */
using System;
using System.IO;

namespace CalnoVia.Utility;

public sealed class ContactInformation
{
    private const char kFieldSeparator = '\t';

    private readonly string applicationKey;
    private readonly string applicationName;
    private string firstName;
    private string lastName;
    private string emailAddress;
    private string date;
    private string franksConstant;
    /// <summary>
    /// Joins first and last name with one space; when both are empty the result is a single space.
    /// </summary>
    public string Name 
    { 
        [System.Diagnostics.DebuggerStepThrough]
        get { return FirstName + " " + LastName; }
    }
    public string FirstName 
    { 
        [System.Diagnostics.DebuggerStepThrough]
        get { return firstName; }
        set { firstName = value; }
    }
    public string LastName 
    { 
        [System.Diagnostics.DebuggerStepThrough]
        get { return lastName; }
        set { lastName = value; }
    }
    public string EmailAddress 
    { 
        [System.Diagnostics.DebuggerStepThrough]
        get { return emailAddress; }
        set { emailAddress = value; }
    }
    public string Date 
    { 
        [System.Diagnostics.DebuggerStepThrough]
        get { return date; }
        set { date = value; }
    }
    public string FranksConstant 
    { 
        [System.Diagnostics.DebuggerStepThrough]
        get { return franksConstant; }
        set { franksConstant = value; }
    }

    public ContactInformation(string applicationName, string applicationKey)
    {
        this.applicationName = applicationName;
        this.applicationKey = applicationKey;
        FirstName = string.Empty;
        LastName = string.Empty;
        EmailAddress = string.Empty;
        Date = string.Empty;
        FranksConstant = string.Empty;
        // Loading runs inside the constructor, so the empty defaults are replaced by whatever the
        // file holds, and a missing file leaves them empty.
        Load();
    }

    private void Load()
    {
        string filePath = GetLicenseFilePath(false);
        if (File.Exists(filePath))
        {
            LoadTextFile(filePath);
        }
    }

    private void LoadTextFile(string path)
    {
        // The file's field order is first name, last name, email, FranksConstant, date, and
        // missing trailing fields read as empty. A tab inside any field would shift the later
        // fields on reload.
        string[] parts = File.ReadAllText(path).Split(kFieldSeparator);
        FirstName = GetPart(parts, 0);
        LastName = GetPart(parts, 1);
        EmailAddress = GetPart(parts, 2);
        FranksConstant = GetPart(parts, 3);
        Date = GetPart(parts, 4);
    }

    private static string GetPart(string[] parts, int index)
    {
        if (parts.Length > index)
        {
            return parts[index];
        }
        return string.Empty;
    }

    public void Save()
    {
        string record = FirstName;
        record += kFieldSeparator + LastName;
        record += kFieldSeparator + EmailAddress;
        record += kFieldSeparator + FranksConstant;
        // An empty date is left off, so the file then holds four fields and reloads with Date
        // empty.
        if (Date.Length > 0)
        {
            record += kFieldSeparator + Date;
        }
        File.WriteAllText(GetLicenseFilePath(true), record);
    }

    /// <summary>
    /// Builds ApplicationData\applicationName\applicationKey.lic; only a save creates the folder.
    /// </summary>
    private string GetLicenseFilePath(bool create)
    {
        string fileName = applicationKey + ".lic";
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), applicationName);
        if (create)
        {
            Directory.CreateDirectory(folder);
        }
        return Path.Combine(folder, fileName);
    }

    public bool IsValid()
    {
        // Concatenates the fields with no separators, in a different order from the file, with the
        // application key first and FranksConstant left out. Changing this order changes what
        // ValidateKey receives.
        string keyComponents = applicationKey;
        keyComponents += FirstName;
        keyComponents += LastName;
        keyComponents += EmailAddress;
        keyComponents += Date;
        return SimpleSerial.ValidateKey(FranksConstant, keyComponents);
    }
}
