/*
 * Holds the header and submitter values that GedcomOutputStream writes as SOUR, LANG and SUBM
 * lines. Every value starts empty, and the output methods skip empty values. The setters check
 * their input: required values reject null or empty, text lengths are limited by the constants
 * below, and language ids are converted. For GEDCOM version 5, a language id is turned into a
 * GEDCOM language name; for other versions it is kept as given.
 */
using System;
using System.Collections.Generic;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    public sealed class GedcomSourceInformation
    {
        /// <summary>
        /// Values longer than these limits raise ArgumentException. Language ids are the exception:
        /// they are cut to length instead.
        /// </summary>
        private const int kMaxLanguageIdLength = 15;   
        private const int kMaxSourceLength = 20;
        private const int kMaxSourceNameLength = 90;
        private const int kMaxSourceVersionLength = 15;
        private const int kMaxSubmittorEmailLength = 120;
        private const int kMinSubmittorEmailLength = 5;
        private const int kMaxSubmittorNameLength = 60;

        /// <summary>
        /// Only the first character is read, and only by the language setters, which index it and
        /// so need it non-empty.
        /// </summary>
        private readonly string _gedcomVersion;
    	private string _fileLanguage;
    	private string _source;
    	private string _sourceName;
    	private string _sourceVersion;
    	private string _submittorAddress;
    	private string _submittorEmail;
    	private string _submittorLanguage;
    	private string _submittorName;

        /// <summary>
        /// Fields start empty, so output skips them until they are set.
        /// </summary>
        public GedcomSourceInformation(string gedcomVersion)
        {
        	_fileLanguage = string.Empty;
        	_gedcomVersion = gedcomVersion;
        	_source = string.Empty;
        	_sourceName = string.Empty;
        	_sourceVersion = string.Empty;
        	_submittorAddress = string.Empty;
        	_submittorEmail = string.Empty;
        	_submittorLanguage = string.Empty;
        	_submittorName = string.Empty;
            return;
        }

    	public string FileLanguage {

            get { return _fileLanguage; }

            set
            {
        		if (value.IsNullOrEmpty())
                    throw new ArgumentNullException("FileLanguage");
            	// Stored already converted, so the getter returns the GEDCOM form and not the
            	// culture name that was set.
            	_fileLanguage = GetGedcomLanguageId(value, kMaxLanguageIdLength);
            	return;
            }
        }

    	public string Source {

            get { return _source; }

            set
            {
        		if (value.IsNullOrEmpty())
                    throw new ArgumentNullException("Source");
        		// Source must be 1 to 20 characters.
        		if (value.Length > kMaxSourceLength)
                    throw new ArgumentException("Source");
        		_source = value;
            	return;
            }
        }

    	public string SourceName {

            get { return _sourceName; }

            set
            {
        		// Empty is allowed here, unlike Source; only null and more than 90 chars are
        		// rejected.
        		ArgumentNullException.ThrowIfNull(value, "value");
        		if (value.Length > kMaxSourceNameLength)
                    throw new ArgumentException("SourceName");
        		_sourceName = value;
            	return;
            }
        }

    	public string SourceVersion {

            get { return _sourceVersion; }

            set
            {
        		// Empty is allowed; null and more than 15 characters are rejected.
        		ArgumentNullException.ThrowIfNull(value, "value");
        		if (value.Length > kMaxSourceVersionLength)
                    throw new ArgumentException("SourceVersion");
        		_sourceVersion = value;
                return;
            }
        }

    	public string SubmittorAddress {

            get { return _submittorAddress; }

            set
            {
        		// Null or empty clears the field; there is no length limit.
        		if (value.IsNullOrEmpty())
                {
        			_submittorAddress = string.Empty;
        			return;
        		}
        		_submittorAddress = value;
                return;
            }
        }

    	public string SubmittorEmail {

            get { return _submittorEmail; }

            set
            {
        		if (value.IsNullOrEmpty())
                {
        			_submittorEmail = string.Empty;
        			return;
        		}
        		// A non-empty email must be 5 to 120 characters long.
        		if (value.Length > kMaxSubmittorEmailLength || value.Length < kMinSubmittorEmailLength)
                    throw new ArgumentException("_submittorEmail");
        		_submittorEmail = value;
                return;
            }
        }

    	public string SubmittorName {

            get { return _submittorName; }

            set
            {
        		// Required once set, at most 60 characters; the empty default keeps
        		// WriteSubmitterInformation from writing a SUBM record.
        		if (value.IsNullOrEmpty())
                    throw new ArgumentNullException("SubmittorName");
        		if (value.Length > kMaxSubmittorNameLength)
                    throw new ArgumentException("SubmittorName");
        		_submittorName = value;
            	return;
            }
        }

    	public string SubmittorLanguage {

            get { return _submittorLanguage; }

            set
            {
        		if (value.IsNullOrEmpty())
                    throw new ArgumentNullException("SubmittorLanguage");
        		_submittorLanguage = GetGedcomLanguageId(value, kMaxLanguageIdLength);
                return;
            }
        }

    	/// <summary>
    	/// For version 5 the culture name is mapped to a language name; other versions keep it
    	/// unchanged, without truncation, so "de-DE" stays "de-DE".
    	/// </summary>
    	private string GetGedcomLanguageId(string culture, int maxLength)
    	{
    		if (_gedcomVersion[0] == '5')
    			return GetGedcomLanguageIdVersion5(culture, maxLength);
    		return culture;
    	}

    	/// <summary>
    	/// Tries the exact key, then the first two characters, then returns the input itself, each
    	/// cut to maxLength. The lookup is case-sensitive: "de-DE" misses the exact key and then
    	/// matches "de", giving "German", while "DE" matches nothing and comes back as "DE".
    	/// </summary>
    	private static string GetGedcomLanguageIdVersion5(string culture, int maxLength)
        {
        	// The table is built again on every call, and its keys are lower-case.
        	var gedcomLanguages = new Dictionary<string, string>(){
        		{ "af-za", "Afrikaans" }, 
                { "sq", "Albanian" }, 
                { "ca-ca", "Catalan" }, 
                { "ca", "Catalan_Spn" }, 
                { "cs", "Czech" }, 
                { "da-dk", "Danish" }, 
                { "nl", "Dutch" }, 
                { "en", "English" }, 
                { "eo", "Esperanto" }, 
                { "et", "Estonian" }, 
                { "fo", "Faroese" }, 
                { "fi", "Finnish" }, 
                { "fr", "French" }, 
                { "de", "German" }, 
                { "haw", "Hawaiian" }, 
                { "hu", "Hungarian" }, 
                { "is", "Icelandic" }, 
                { "id", "Indonesian" }, 
                { "it", "Italian" }, 
                { "lv", "Latvian" }, 
                { "lt", "Lithuanian" }, 
                { "nb-no", "Norwegian" }, 
                { "pl", "Polish" }, 
                { "pt", "Portuguese" }, 
                { "ro", "Romanian" }, 
                { "sk", "Slovak" }, 
                { "sl", "Slovene" }, 
                { "es", "Spanish" }, 
                { "sv", "Swedish" }, 
                { "tr", "Turkish" }
        	};
        	string lang;
        	if (gedcomLanguages.TryGetValue(culture, out lang))
        		return lang.Substring(0, Math.Min(lang.Length, maxLength));
        	// The two-letter fallback runs only for inputs longer than two characters; a
        	// two-letter input was already tried as the exact key.
        	if (culture.Length > 2 && 
                gedcomLanguages.TryGetValue(culture.Substring(0, 2), out lang))
        		return lang.Substring(0, Math.Min(lang.Length, maxLength));
        	// An unmatched culture is passed through, cut to maxLength.
        	return culture.Substring(0, Math.Min(culture.Length, maxLength));
        }
    }
}
