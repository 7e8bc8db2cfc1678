/*
 * Turns a parsed GEDCOM document into the shared Database model of repositories, sources, people
 * and families, then tidies the result. ConvertRecords runs the steps in a fixed order, and each
 * step relies on the one before. Tag types come first because events look them up. Repositories
 * precede sources because sources resolve REPO pointers. Sources precede people because citations
 * look up Database.Sources, and people precede families because family members look up
 * Database.People. Initialize picks the GetPart and GetText delegates for the source application,
 * and every copied part and exhibit text then passes through them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using CalnoVia.Genealogy.FamilyHistorian;
using CalnoVia.GEDCOM;
using CalnoVia.Html;
using CalnoVia.Imaging;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.TMG;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy
{
	/// <summary>
	/// Initialize, called from ConvertRecords, sets up the delegates, capitalizers and counters, so
	/// the private conversion methods expect ConvertRecords to have started.
	/// </summary>
	public class ConvertFromGedcom
	{
		static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

		/// <summary>
		/// Used both as the IndexOf miss value and as the marker for an exhibit that has no ID yet.
		/// </summary>
		private const int kNotFound = -1;

		/// <summary>
		/// Raised with an integer percentage, and only when that percentage differs from the last
		/// one reported.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		private readonly GedDocument _gedDocument;
		private readonly PropertiesContext _pc;
		private readonly PropertyFile _propertyFile;

		/// <summary>
		/// Capitalizer for title, given and suffix parts, built in Initialize. ShowNameCounts reads
		/// its Changes, so Initialize must run first.
		/// </summary>
		private LowerCaseFollowingLetter lcflOther;
		private LowerCaseFollowingLetter lcflSurname;
		/// <summary>
		/// Holds only the name parts whose database.capitalize-* property is true, in the order
		/// Title, Given, Surname, Suffix.
		/// </summary>
		private List<LcflItem> _lcflList;
		private delegate void GetPartMethod(INamedParts result, string partName, string value);
		private delegate string GetTextMethod(string value);
		/// <summary>
		/// Counts name tags across all people; ConvertPeople copies it into Database.NameCount.
		/// </summary>
		private int _nameCount;

		/// <summary>
		/// Last percentage sent to subscribers, so repeated calls that round to the same value
		/// raise no event.
		/// </summary>
		private int _progressReported;
		private GetPartMethod GetPart;
		private GetTextMethod GetText;
		/// <summary>
		/// Expected number of ReportProgress calls. People are counted twice because ConvertPeople
		/// reports once per person in each of its two passes.
		/// </summary>
		private int _recordCount;
		/// <summary>
		/// Incremented inside ReportProgress only while a handler is attached, so it stays at zero
		/// when nobody listens.
		/// </summary>
		private int _recordsConverted;
		private bool _useGlobalSentence;

		/// <summary>
		/// Throws InitializationException when the properties context has no File. The delegates
		/// start as TMG part handling and pass-through text, and Initialize replaces them for
		/// Family Historian and RootsMagic.
		/// </summary>
		public ConvertFromGedcom(GedDocument gedDocument, PropertiesContext propertiesContext)
		{
			_gedDocument = gedDocument;
			_pc = propertiesContext;

			if (_pc.File == null)
			{
				throw new InitializationException("File");
			}

			_propertyFile = _pc.File;

			GetPart = GetPartTMG;
			GetText = GetTextNoOp;
		}

		/// <summary>
		/// The call order matters: each converter reads Database collections filled by earlier
		/// ones, and AdjustPeople needs both people and families in place.
		/// </summary>
		public void ConvertRecords(RuntimeConfigurationPath rtPath, IParser parser, IVariableDispatcher variableDispatcher)
		{
			Initialize(rtPath, parser, variableDispatcher);

			ConvertTagTypes();
			ConvertRepositories();
			ConvertSources();
			ConvertPeople();
			ConvertFamilies();
			AdjustPeople();
			SetAttributesList();

			ShowTagCounts();
			ShowNameCounts();
		}

		/// <summary>
		/// Runs after families exist, so primary assignment, burial dates, tag sorting and family
		/// sorting see each person's family links. AnalyzeNotLiving runs in its own loop only after
		/// every person has been adjusted.
		/// </summary>
		private static void AdjustPeople()
		{
			foreach (Person person in Database.People)
			{
				PrimaryAssignment.Assign(person);
				person.SetBurialDate();
				person.Tags.Sort(TagSort.CompareSortDateAndGroup);
				SortFamilies(person);
			}
			AnalyzeNotLiving();
		}

		/// <summary>
		/// Gathers the distinct attribute names of all people, ignoring case. The spelling seen
		/// first wins, and the order follows first appearance. The result is published as the
		/// "attributes" data list, with each item using the name as both value and text.
		/// </summary>
		private void SetAttributesList()
		{
			var nameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var list = new List<IPropertySourceListItem>(nameSet.Count);
			foreach (var person in Database.People)
			{
				foreach (var kvp in person.Attributes)
				{
					var name = kvp.Key;
					if (!nameSet.Contains(name))
					{
						nameSet.Add(name);
						var listItem = new PropertySourceListItem(name, name);
						list.Add(listItem);
					}
				}
			}
			_pc.AddDataList("attributes", list);
		}

		private void ShowNameCounts()
		{
			log.Info($"Capitalized {lcflSurname.Changes} surnames, {lcflOther.Changes} other name parts");
		}

		/// <summary>
		/// Resets Database metadata and chooses per-application behaviour. It must run before any
		/// conversion because CopyParts, GetExhibits and the name capitalization read what it sets.
		/// </summary>
		private void Initialize(RuntimeConfigurationPath rtPath, IParser parser, IVariableDispatcher variableDispatcher)
		{
			Database.SourceApplication = _gedDocument.SourceApplication;
			Database.SourceApplicationVersion = _gedDocument.SourceApplicationVersion;

			Database.Picklist = null;

			lcflOther = new LowerCaseFollowingLetter(rtPath.GetPath("othernames.txt"), false);
			lcflSurname = new LowerCaseFollowingLetter(rtPath.GetPath("surnames.txt"), true);

			_lcflList = new List<LcflItem>();
			// Surname uses the surnames.txt capitalizer built with true. The other three parts
			// share the othernames.txt one.
			AddLcfl(_lcflList, "Title", lcflOther);
			AddLcfl(_lcflList, "Given", lcflOther);
			AddLcfl(_lcflList, "Surname", lcflSurname);
			AddLcfl(_lcflList, "Suffix", lcflOther);

			// An application name matching none of these cases keeps the constructor defaults: TMG
			// part splitting and unchanged text.
			switch (Database.SourceApplication)
			{
				case "Family Historian":
					if (_propertyFile.GetValueBoolean("familyhistorian.allow-split-note-parts", false))
					{
						GetPart = GetPartFHSplit;
					}
					else
					{
						GetPart = GetPartFH;
					}
					GetText = FhPrivateNotes.Remove;
					break;

				case "RootsMagic":
					if (_propertyFile.GetValueBoolean("rootsmagic.allow-split-note-parts", false))
					{
						GetPart = GetPartRMSplit;
					}
					else
					{
						GetPart = GetPartRM;
					}
					GetText = GetTextRM;
					break;

				case "TMG":
					GetPart = GetPartTMG;
					GetText = GetTextTMG;
					break;
			}

			// Example: 2 repositories, 10 sources, 100 people and 40 families give 2 + 10 + 100 +
			// 100 + 40 = 252 progress steps.
			_recordCount =
				_gedDocument.RepositoryIndex.Count +
				_gedDocument.SourceIndex.Count +
				_gedDocument.PersonIndex.Count +
				_gedDocument.PersonIndex.Count +
				_gedDocument.FamilyIndex.Count;

			// When this is on, GEDCOM-derived tag types are loaded, and events without a TYPE are
			// looked up by their raw tag.
			_useGlobalSentence = _propertyFile.GetValueBoolean("database.use-global-sentence", false);

			if (_propertyFile.GetValueBoolean("sources.use-application-types", false))
			{
				AddApplicationSourceTypes(rtPath, parser, variableDispatcher);
			}
		}

		/// <summary>
		/// Loads the standard source types for the cultures of the configured site language, the
		/// source application and the document's source formatters.
		/// </summary>
		private void AddApplicationSourceTypes(RuntimeConfigurationPath rtPath, IParser parser, IVariableDispatcher variableDispatcher)
		{
			var sitePublishingLanguage = _propertyFile.GetValueString("language.site-language");
			var cultures = _pc.Localizer.GetCultures(sitePublishingLanguage);
			var standards = new StandardSourceTypes(parser, variableDispatcher);
			standards.Add(rtPath, cultures, Database.SourceApplication, _gedDocument.SourceFormatters);
		}

		/// <summary>
		/// The property key comes from the lower-cased part name; for example, "Surname" checks
		/// database.capitalize-surname, which defaults to false.
		/// </summary>
		private void AddLcfl(List<LcflItem> lcflList, string partName, LowerCaseFollowingLetter lcfl)
		{
			if (_propertyFile.GetValueBoolean("database.capitalize-" + partName.ToLower(), false))
			{
				lcflList.Add(new LcflItem(partName, lcfl));
			}
		}

		/// <summary>
		/// The percentage is truncated toward zero. Example: with 252 records, the third call gives
		/// 300 / 252 = 1.19, which becomes 1, so an event fires when the value moves from 0 to 1.
		/// The calls after that stay silent until the value reaches 2.
		/// </summary>
		private void ReportProgress()
		{
			if (ProgressChanged != null)
			{
				var progressPerCent = (int)((++_recordsConverted * 100.0) / _recordCount);
				if (progressPerCent != _progressReported)
				{
					ProgressChanged(this, new ProgressChangedEventArgs(progressPerCent, null));
					_progressReported = progressPerCent;
				}
			}
		}

		/// <summary>
		/// System tag types are always loaded. GEDCOM tag types are added only with the global
		/// sentence setting, and their properties are applied afterwards.
		/// </summary>
		private void ConvertTagTypes()
		{
			Database.TagTypes = new GenTagTypes();
			Database.TagTypes.AddTagTypes(_gedDocument.TagTypesFromSystem);
			if (_useGlobalSentence)
			{
				Database.TagTypes.AddTagTypes(_gedDocument.TagTypesFromGedcom);
			}
			TagTypeLoader.LoadTagTypeProperties(_pc);
		}

		/// <summary>
		/// Writes one log line per tag type, with the count right-aligned in 10 characters. The
		/// line number is appended, with digit grouping, only when it is positive.
		/// </summary>
		private void ShowTagCounts()
		{
			List<GenTagType> list = _gedDocument.GetTagTypeList();

			log.Info("Tag Type Counts");
			log.Info($"{"Count",10}  Tag Type");
			foreach (GenTagType tagType in list)
			{
				log.Info($"{tagType.Count,10}  {tagType.Name} ({ tagType.Group.GetName() }{ (tagType.LineNumber > 0 ? $", Line {tagType.LineNumber:N0}" : String.Empty) })");
			}
			log.WriteLine(String.Empty);
		}

		private void ConvertRepositories()
		{
			Database.Repositories = new IndexById<Repository>(_gedDocument.RepositoryIndex.Count);
			foreach (var kvp in _gedDocument.RepositoryIndex)
			{
				GedElementRepository gedRepo = kvp.Value;
				ConvertRepository(gedRepo, gedRepo.ID);
				ReportProgress();
			}
		}

		/// <summary>
		/// Top-level records pass their own ID, so they get an "_ID" part and are indexed. Inline
		/// REPO elements pass -1, so they get the copied parts but are not indexed and get no
		/// "_ID".
		/// </summary>
		private Repository ConvertRepository(GedElementRepository repo, int id)
		{
			var rv = new Repository(id);
			CopyParts(repo.Parts, rv.Parts);
			if (id >= 0)
			{
				rv.Parts["_ID"] = rv.ID.ToString("d");
				Database.Repositories.AddItem(rv, id);
			}
			return rv;
		}

		/// <summary>
		/// Each source is given a formatter, its parts, an "_ID" that overrides any copied one, its
		/// repository and its exhibits, and it is then indexed by ID.
		/// </summary>
		private void ConvertSources()
		{
			Database.Sources = new IndexById<Source>(_gedDocument.SourceIndex.Count);
			foreach (var kvp in _gedDocument.SourceIndex)
			{
				GedElementSource gedS = kvp.Value;

				var s = new Source(gedS.ID);
				AssignSourceFormatter(gedS, s);

				CopyParts(gedS.Parts, s.Parts);
				s.Parts["_ID"] = gedS.ID.ToString("d");

				s.Repository = GetRepository(gedS);
				GetExhibits(gedS, s);

				Database.Sources.AddItem(s, s.ID);

				// The source's GEDCOM children are dropped once converted. Citations later reach
				// the source only through Database.Sources by ID.
				gedS.RemoveChildren();
				ReportProgress();
			}
		}

		/// <summary>
		/// The source is left unchanged when the document has no formatters, the _TYPE part is
		/// empty or the type has no formatter.
		/// </summary>
		private void AssignSourceFormatter(GedElementSource sour, Source source)
		{
			if (_gedDocument.SourceFormatters == null)
			{
				return;
			}

			var sourceType = sour.Parts["_TYPE"];
			if (String.IsNullOrEmpty(sourceType))
			{
				return;
			}

			if (_gedDocument.SourceFormatters.TryGetValue(sourceType, out var formatter))
			{
				source.Formatter = formatter;
			}
		}

		/// <summary>
		/// Only a single REPO child is examined. A pointer is looked up in Database.Repositories by
		/// record ID, which is why repositories are converted first. An inline repository becomes a
		/// fresh, unindexed Repository.
		/// </summary>
		private Repository GetRepository(GedElement parent)
		{
			Repository repo = null;
			var repoRef = parent.GetSingleChild("REPO") as GedElementRepository;
			if (repoRef != null)
			{
				if (repoRef.XRefRecord != null)
				{
					repo = Database.Repositories.GetItem(repoRef.XRefRecord.ID);
				}
				else
				{
					repo = ConvertRepository(repoRef, -1);
				}
			}

			return repo;
		}

		/// <summary>
		/// Uses two passes. The first creates and indexes every Person, so the second can resolve
		/// any person by ID while converting events, witnesses and exhibits, whatever the record
		/// order.
		/// </summary>
		private void ConvertPeople()
		{
			Database.People = new IndexById<Person>(_gedDocument.PersonIndex.Count);
			foreach (var kvp in _gedDocument.PersonIndex)
			{
				GedElementPerson gedIndi = kvp.Value;

				var p = new Person(gedIndi.ID) { Gender = gedIndi.Gender, ChangeDate = gedIndi.ChangeDate };
				// A death tag with no content still marks the person as deceased.
				if (gedIndi.HasEmptyDeathTag)
				{
					p.SetDeceased(DeceasedTrigger.EmptyDeathEvent);
				}

				CopyPersonAttributes(gedIndi, p);

				Database.People.AddItem(p, p.ID);
				ReportProgress();
			}

			foreach (KeyValuePair<string, GedElementPerson> kvp in _gedDocument.PersonIndex)
			{
				GedElementPerson gedIndi = kvp.Value;
				Person p = Database.People.GetItem(gedIndi.ID);
				GetExhibits(gedIndi, p);

				ConvertIndiTags(p, gedIndi);
				p.Exhibits.SetPrimary();

				gedIndi.RemoveChildren();

				ReportProgress();
			}

			Database.NameCount = _nameCount;
		}

		/// <summary>
		/// Copies the GEDCOM parts into the person's attributes, then normalizes the UID attribute
		/// in place.
		/// </summary>
		private static void CopyPersonAttributes(GedElementPerson indi, Person person)
		{
			person.Attributes.CopyFrom(indi.Parts);
			ConvertUID(person.Attributes);
		}

		/// <summary>
		/// Keeps hex digits and skips the separators -, ., { and }. Any other character returns
		/// early and leaves the UID as it was. Exactly 32 digits are rewritten through the
		/// 8-4-4-4-4-8 mask, and 36 digits get an extra 4-character group. Any other length is left
		/// unchanged.
		/// </summary>
		private static void ConvertUID(NamedParts parts)
		{
			var uid = parts["UID"];
			if (!String.IsNullOrEmpty(uid))
			{
				var sb = StringBuilderPool.Get();
				try
				{
					for (int i = 0; i < uid.Length; i++)
					{
						var c = uid[i];
						if ("0123456789ABCDEFabcdef".IndexOf(c) != kNotFound)
						{
							sb.Append(c);
						}
						else if ("-.{}".IndexOf(c) == kNotFound)
						{
							return;
						}
					}

					if (sb.Length == 32)
					{
						parts["UID"] = sb.FormatWithMask("********-****-****-****-****-********");
					}
					else if (sb.Length == 36)
					{
						parts["UID"] = sb.FormatWithMask("********-****-****-****-****-********-****");
					}
				}
				finally
				{
					// Runs on the early return as well, so the pooled builder always goes back to
					// the pool.
					StringBuilderPool.Return(sb);
				}
			}
		}

		/// <summary>
		/// Walks the person's children in file order. Events and names are converted, and parent
		/// labels on family references are copied onto the matching child entry of the referenced
		/// family. Any exception is logged with the person's xref and rethrown.
		/// </summary>
		private void ConvertIndiTags(Person person, GedElementPerson indi)
		{
			var nameCount = 0;

			if (indi.Children == null)
			{
				return;
			}

			try
			{
				for (var i = 0; i < indi.Children.Count; i++)
				{
					var child = indi.Children[i];
					if (child.IsEvent())
					{
						ConvertIndiEvent(person, (GedElementEvent)child);
						continue;
					}

					if (child.IsName())
					{
						// The post-increment is true only for the first NAME, so only that name
						// receives the person's title.
						ConvertIndiName(person, indi, (GedElementName)child, (nameCount++ == 0));
						continue;
					}

					// Family conversion runs later. ConvertChild then reads FatherLabel and
					// MotherLabel from the family member element found here.
					if (child is GedElementFamilyReference temp)
					{
						if (!temp.FatherLabel.IsNullOrEmpty() || !temp.MotherLabel.IsNullOrEmpty())
						{
							if (child.ValueIsPointer())
							{
								var record = _gedDocument.FamilyIndex.GetRecord(child);
								var participant = GetChildOfFamily(record, indi.XRef);
								participant?.SetParentLabels(temp.FatherLabel, temp.MotherLabel);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				log.Error("Error converting person @{0}@ INDI subrecords", indi.XRef);
				throw;
			}
		}

		/// <summary>
		/// Returns the first member carrying the Offspring flag whose linked record has the given
		/// xref. It returns null when the family has no children or there is no match.
		/// </summary>
		private static GedElementFamilyMember GetChildOfFamily(GedElementFamily fam, string childXRef)
		{
			if (fam.Children == null)
			{
				return null;
			}
			for (var i = 0; i < fam.Children.Count; i++)
			{
				var child = fam.Children[i];
				if (child is GedElementFamilyMember member)
				{
					if ((member.Code & ParticipantCode.Offspring) != 0)
					{
						if (child.XRefRecord?.XRef == childXRef)
						{
							return member;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a name tag from the GEDCOM name: its memo, parts, exhibits, the title when first,
		/// capitalized parts and a Principal participant labelled "Principal". The tag is added to
		/// the person, and the global name count is bumped.
		/// </summary>
		private TagName ConvertIndiName(Person person, GedElementPerson indi, GedElementName gedName, bool isFirstNameTag)
		{
			var name = new TagName(Database.TagTypes.GetTagTypeByName(gedName.TagType.Name), person) { Date = gedName.Date, SortDate = gedName.SortDate };
			name.Memo = GetNoteParts(gedName, name);
			name.Parts.CopyFrom(gedName.NameParts);
			GetExhibits(gedName, name);

			// The title goes in before capitalization, so it is also capitalized when Title
			// capitalization is enabled.
			if (isFirstNameTag)
			{
				MoveTitleToName(indi, name.Parts);
			}

			// Only the enabled parts that have a value are recased. Empty parts are skipped, so no
			// empty value reaches ChangeCase.
			for (var i = 0; i < _lcflList.Count; i++)
			{
				var lcfl = _lcflList[i];
				var value = name.Parts[lcfl.PartName];
				if (!String.IsNullOrEmpty(value))
				{
					name.Parts[lcfl.PartName] = lcfl.Lcfl.ChangeCase(value);
				}
			}

			var primary = GedElement.GetPrimary(gedName, ExplicitBoolean.NotSet, "_PRIMARY").IsTrue();
			var role = new Participant(person, ParticipantCode.Principal, primary, "Principal");
			if (!String.IsNullOrEmpty(gedName.Age))
			{
				role.Age = gedName.Age;
			}
			SetSentence(role, gedName);
			name.Participants.Add(role);

			ConvertCitations(gedName, name.Citations);
			person.AddTag(name);

			_nameCount++;

			return name;
		}

		/// <summary>
		/// Stores the _SENTENCE child value, or an empty string when the child is absent.
		/// </summary>
		private static void SetSentence(Participant participant, GedElement parentElement)
		{
			participant.Sentence = parentElement.GetSingleChildValue("_SENTENCE", false, "");
		}

		private static void MoveTitleToName(GedElementPerson indi, INamedParts parts)
		{
			var titleValue = indi.GetSingleChildValue("@TITL", false, "");
			if (!String.IsNullOrEmpty(titleValue))
			{
				parts["Title"] = titleValue;
			}
		}

		/// <summary>
		/// Only a primary event of the Birth or Death group becomes the person's Birth or Death,
		/// and a primary death also marks them deceased. The person is added as principal before
		/// AddOtherPeople runs, so a participant element naming the same person updates that entry
		/// rather than adding a second one.
		/// </summary>
		private TagEvent ConvertIndiEvent(Person person, GedElementEvent gedEvent)
		{
			TagEvent eventTag = new(GetTagType(gedEvent, isFamilyTag: false)) 
				{ Date = gedEvent.Date, SortDate = gedEvent.SortDate };

			eventTag.Memo = GetNoteParts(gedEvent, eventTag);
			GetPlaces(eventTag, gedEvent);
			GetExhibits(gedEvent, eventTag);

			var primary = GedElement.GetPrimary(gedEvent, ExplicitBoolean.NotSet, "_PRIMARY").IsTrue();
			if (primary && eventTag.TagType.Group == TagGroup.Birth)
			{
				person.Birth = eventTag;
			}
			else if (primary && eventTag.TagType.Group == TagGroup.Death)
			{
				person.Death = eventTag;
				person.SetDeceased(DeceasedTrigger.DeathEvent);
			}

			// The role label comes from _ROLE and falls back to "Principal".
			var role = new Participant(person, ParticipantCode.Principal, primary, GedElement.GetRoleLabel(gedEvent, "Principal", "_ROLE"));
			role.Age = gedEvent.Age;
			SetSentence(role, gedEvent);
			eventTag.Participants.Add(role);

			ConvertCitations(gedEvent, eventTag.Citations);
			person.AddTag(eventTag);
			AddOtherPeople(eventTag, gedEvent);

			return eventTag;
		}

		/// <summary>
		/// With the global sentence setting on and no TYPE, the raw tag is looked up in the
		/// individual or family context. If that fails, or the setting is off, the tag type is
		/// found by name.
		/// </summary>
		private GenTagType GetTagType(GedElementEvent gedEvent, bool isFamilyTag)
		{
			GenTagType tagType = null;
			if (_useGlobalSentence && String.IsNullOrEmpty(gedEvent.Type))
			{
				tagType = this._gedDocument.TagTypeFromTag.GetTagType(gedEvent.Tag, isFamilyTag);
			}
			if (tagType == null)
			{
				tagType = Database.TagTypes.GetTagTypeByName(gedEvent.TagType.Name);
			}
			return tagType;
		}

		/// <summary>
		/// Each exhibit child is given an ID if needed and marked primary or not. Its title, note
		/// and author are cleaned with GetText, and it is added to the record. A note pointer is
		/// resolved through GetNoteText first.
		/// </summary>
		private void GetExhibits(GedElement gedElement, IHasExhibits record)
		{
			for (var i = 0; gedElement.Children?.Count > i; i++)
			{
				var child = gedElement.Children[i];
				if (child is GedElementExhibit gedExhibit)
				{
					var exhibit = gedExhibit.Exhibit;
					if (exhibit != null)
					{

						if (exhibit.ID == kNotFound)
						{
							// Example: when MediaElementCount is 7, the exhibit gets ID 8 and the
							// counter becomes 8.
							exhibit.ID = ++_gedDocument.MediaElementCount;
						}

						exhibit.IsPrimary = child.IsPrimary;
						exhibit.Title = GetText(exhibit.Title);
						exhibit.RawNote = GetNoteText(exhibit.Note);

						if (exhibit.ExhibitType == ExhibitType.Image && !string.IsNullOrEmpty(exhibit.RawNote))
						{
							// For images, the <map ... </map> portion is pulled out of the note. A
							// non-empty portion becomes the image map, and only the remainder is
							// used as the note text.
							var (WhenTrue, WhenFalse) = exhibit.RawNote.RemoveSubstring("<map", "</map>");
							var remainder = WhenTrue;
							var substring = WhenFalse;
							if (substring.Length > 0)
							{
								if (exhibit is ImageExhibit imageExhibit)
								{
									imageExhibit.Map = new HtmlImageMap(substring);
								}
							}

							var rawNote = exhibit.GetExhibitPageSS(remainder);
							exhibit.Note = GetText(rawNote);
						}
						else
						{
							string rawNote = exhibit.GetExhibitPageSS(exhibit.RawNote);
							exhibit.Note = GetText(rawNote);
						}

						exhibit.Author = GetText(exhibit.Author);

						record.Exhibits.Add(exhibit, record);
					}
				}
			}
		}

		private void ConvertFamilies()
		{
			foreach (KeyValuePair<string, GedElementFamily> kvp in _gedDocument.FamilyIndex)
			{
				ConvertFamily(kvp.Value);
				ReportProgress();
			}
		}

		/// <summary>
		/// The parents become Father and Mother participants of the family. Copies returned by
		/// Clone with the Principal code are then passed into child and family events. CHIL entries
		/// and their child events are converted before the family's own events, and then the
		/// exhibits.
		/// </summary>
		private void ConvertFamily(GedElementFamily gedElementFamily)
		{
			var f = new Family(gedElementFamily.ID);
			var (father, mother) = GetParents(f, gedElementFamily);

			if (father != null)
			{
				father = father.Clone(ParticipantCode.Principal, false);
			}

			if (mother != null)
			{
				mother = mother.Clone(ParticipantCode.Principal, false);
			}

			List<GedElement> children = gedElementFamily.GetChildren("CHIL");
			for (var i = 0; i < children.Count; i++)
			{
				var child = children[i];
				var participant = ConvertChild(f, child);

				var tags = child.GetChildren(x => x is GedElementChildEvent);
				for (var j = 0; j < tags.Count; j++)
				{
					var tag = tags[j];
					ConvertChildEventTag((GedElementEvent)tag, participant, father, mother);
				}
			}

			var gedChildren = gedElementFamily.Children;
			if (gedChildren != null)
			{
				for (var i = 0; i < gedChildren.Count; i++)
				{
					var gedChild = gedChildren[i];
					if (gedChild.IsEvent())
					{
						ConvertFamEvent(f, (GedElementEvent)gedChild, father, mother);
					}
				}
			}
			GetExhibits(gedElementFamily, f);
			if (f.Exhibits != null && f.Exhibits.Count > 0)
			{
				// The flag is set once any family has exhibits and is never cleared here.
				Database.HasFamilyExhibits = true;
			}
		}

		/// <summary>
		/// Each parent joins the event through the _PRIMARY-HUSB/_ROLE-HUSB or
		/// _PRIMARY-WIFE/_ROLE-WIFE tags. An age on the event's HUSB or WIFE element overrides the
		/// family age. Only the first Marriage-group event becomes the family's Marriage.
		/// </summary>
		private void ConvertFamEvent(Family family, GedElementEvent gedEvent, Participant father, Participant mother)
		{
			var eventTag = new TagEvent(GetTagType(gedEvent, isFamilyTag: true)) { Date = gedEvent.Date, SortDate = gedEvent.SortDate };

			eventTag.Memo = GetNoteParts(gedEvent, eventTag);
			GetPlaces(eventTag, gedEvent);
			ConvertCitations(gedEvent, eventTag.Citations);
			GetExhibits(gedEvent, eventTag);

			if (father != null)
			{
				var participant = AddParentParticipant(eventTag, gedEvent, father, "_PRIMARY-HUSB", "_ROLE-HUSB");
				UpdateParentAge(participant, gedEvent, "HUSB");
			}

			if (mother != null)
			{
				var participant = AddParentParticipant(eventTag, gedEvent, mother, "_PRIMARY-WIFE", "_ROLE-WIFE");
				UpdateParentAge(participant, gedEvent, "WIFE");
			}

			AddOtherPeople(eventTag, gedEvent);

			if (eventTag.TagType.Group == TagGroup.Marriage)
			{
				if (family.Marriage == null)
				{
					family.Marriage = eventTag;
				}
			}
		}

		/// <summary>
		/// The age changes only when the event has a member element with this tag and a non-empty
		/// age.
		/// </summary>
		private static void UpdateParentAge(Participant participant, GedElementEvent gedEvent, string tagName)
		{
			if (gedEvent.GetSingleChild(tagName) is GedElementFamilyMember ged && !ged.Age.IsNullOrEmpty())
			{
				participant.Age = ged.Age;
			}
		}

		/// <summary>
		/// The child is added as a principal labelled "Child", and each known parent is added with
		/// the Offspring code labelled "Parent". The tag is added to every participant's person.
		/// </summary>
		private void ConvertChildEventTag(GedElementEvent gedEvent, Participant child, Participant father, Participant mother)
		{
			var eventTag = new TagEvent(Database.TagTypes.GetTagTypeByName(gedEvent.TagType.Name)) { Date = gedEvent.Date, SortDate = gedEvent.SortDate };

			eventTag.Memo = GetNoteParts(gedEvent, eventTag);
			GetPlaces(eventTag, gedEvent);
			ConvertCitations(gedEvent, eventTag.Citations);

			eventTag.Participants.Add(new Participant(child.Person, ParticipantCode.Principal, false, "Child"));
			child.Person.AddTag(eventTag);
			if (father != null)
			{
				eventTag.Participants.Add(new Participant(father.Person, ParticipantCode.Offspring, false, "Parent"));
				father.Person.AddTag(eventTag);
			}
			if (mother != null)
			{
				eventTag.Participants.Add(new Participant(mother.Person, ParticipantCode.Offspring, false, "Parent"));
				mother.Person.AddTag(eventTag);
			}
		}

		/// <summary>
		/// Takes the first HUSB as father and the first WIFE as mother. A second element of the
		/// same tag fills the other slot, so two HUSB lines give a father and a mother in file
		/// order. The scan stops as soon as both are found, and tag case is ignored.
		/// </summary>
		private static (Participant father, Participant mother) GetParents(Family family, GedElementFamily gedElementFamily)
		{
			GedElement father = null;
			GedElement mother = null;

			if (gedElementFamily.Children == null)
			{
				return (null, null);
			}
			for (int i = 0; i < gedElementFamily.Children.Count; i++)
			{
				GedElement el = gedElementFamily.Children[i];
				// ReSharper disable once StringLiteralTypo
				switch (el.Tag.ToUpper())
				{
					case "HUSB":
						if (father == null)
						{
							father = el;
						}
						else
						{
							mother = el;
						}
						break;

					case "WIFE":
						if (mother == null)
						{
							mother = el;
						}
						else
						{
							father = el;
						}
						break;
				}

				if (father != null && mother != null)
				{
					break;
				}
			}

			return (
				father == null ? null : ConvertParent(family, father, ParticipantCode.Father),
				mother == null ? null : ConvertParent(family, mother, ParticipantCode.Mother)
				);
		}

		/// <summary>
		/// Returns null when the member does not point to a person. Otherwise the person is added
		/// as a primary participant with the given code and age, and the family is linked to that
		/// person.
		/// </summary>
		private static Participant ConvertParent(Family family, GedElement element, ParticipantCode participantCode)
		{
			Participant participant;
			var member = (GedElementFamilyMember)element;
			var per = GetPerson(member);
			if (per != null)
			{
				participant = family.Participants.Add(new Participant(per, participantCode, isPrimary: true));
				participant.Age = member.Age;
				per.Families.Add(family);
			}
			else
			{
				participant = null;
			}

			return participant;
		}

		/// <summary>
		/// The member's code is set to Daughter or Son from the gender, and any other gender keeps
		/// its existing code. The child counts as primary only when the person's PrimaryFamilyXRef
		/// equals the xref of this family element.
		/// </summary>
		private static Participant ConvertChild(Family family, GedElement element)
		{
			Participant participant;
			var member = (GedElementFamilyMember)element;
			var per = GetPerson(member);
			if (per != null)
			{
				var primaryFamilyChild = false;
				if (per.Gender == 'F')
				{
					member.Code = ParticipantCode.Daughter;
				}
				else if (per.Gender == 'M')
				{
					member.Code = ParticipantCode.Son;
				}

				var rootElement = element.Root;
				if (rootElement != null)
				{
					var person = rootElement.PersonIndex.GetRecord(element.GetPointerFromValue());
					if (person != null)
					{
						if (!string.IsNullOrEmpty(person.PrimaryFamilyXRef) && person.PrimaryFamilyXRef == element.Parent.XRef)
						{
							primaryFamilyChild = true;
						}
					}
				}

				participant = family.Participants.Add(new Participant(per, member.Code, primaryFamilyChild));
				participant.Age = member.Age;
				// Father and mother labels are copied only for participants that count as
				// children.
				if (participant.IsChild)
				{
					participant.LabelFather = member.FatherLabel;
					participant.LabelMother = member.MotherLabel;
				}
				per.Families.Add(family);
			}
			else
			{
				participant = null;
			}

			return participant;
		}

		/// <summary>
		/// A citation with a pointer takes its source from Database.Sources by ID, and one without
		/// a pointer keeps a null source. A repository is taken from the citation's own REPO child
		/// only when the citation does not already have one.
		/// </summary>
		private void ConvertCitations(GedElement gedElement, Citations citations)
		{
			if (gedElement.Children != null)
			{
				for (var i = 0; i < gedElement.Children.Count; i++)
				{
					if (gedElement.Children[i] is GedElementCitation child)
					{
						Source source = null;
						if (child.XRefRecord != null)
						{
							source = Database.Sources.GetItem(child.XRefRecord.ID);
						}
						var citation = new Citation(source, child.Parts);
						if (citation.Repository == null)
						{
							citation.Repository = GetRepository(child);
						}

						GetExhibits(child, citation);
						citations.Add(citation);
					}
				}
			}
		}

		/// <summary>
		/// The primary flag defaults to True for a primary parent and to NotSet otherwise, with the
		/// given tag consulted through GetPrimary. The role comes from the role tag, then the
		/// parent's role, then "Principal" or "Witness". The tag is added straight to the parent's
		/// Tags list.
		/// </summary>
		private static Participant AddParentParticipant(TagEvent eventTag, GedElementEvent eventElement, Participant parent, string primaryTag, string roleTag)
		{
			var primary = GedElement.GetPrimary(eventElement, parent.IsPrimary ? ExplicitBoolean.True : ExplicitBoolean.NotSet, primaryTag);
			var roleLabel = GedElement.GetRoleLabel(eventElement, parent.Role, roleTag);
			if (string.IsNullOrEmpty(roleLabel))
			{
				roleLabel = parent.IsPrincipal ? "Principal" : "Witness";
			}
			var participant = new Participant(parent.Person, parent.Code, primary.IsTrue(), roleLabel);
			participant.Age = parent.Age;
			SetSentence(participant, eventElement);

			eventTag.Participants.Add(participant);
			parent.Person.Tags.Add(eventTag);

			return participant;
		}

		private void AddOtherPeople(TagEvent eventTag, GedElementTag gedEvent)
		{
			var children = gedEvent.Children;
			if (children != null)
			{
				for (var i = 0; i < children.Count; i++)
				{
					if (children[i] is GedElementParticipant participant)
					{
						if (participant.Person != null)
						{
							var person = Database.People.GetItem(participant.Person.ID);
							var role = new Participant(person, participant.IsPrincipal ? ParticipantCode.Principal : ParticipantCode.Witness, participant.IsPrimary, participant.RoleLabel);
							if (!string.IsNullOrEmpty(participant.Sentence))
							{
								role.Sentence = participant.Sentence;
							}
							else if (role.IsPrincipal)
							{
								var anotherPrincipal = eventTag.Participants.GetOtherPrincipal(person);
								role.Sentence = anotherPrincipal?.Sentence;
							}
							var participant2 = eventTag.Participants.Get(person);
							if (participant2 == null)
							{
								eventTag.Participants.Add(role);
								person.AddTag(eventTag);
							}
							else
							{
								participant2.Update(role);
							}
							AddNotePart(participant, eventTag.Memo, "@" + participant.Person.ID + "@", eventTag);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the member's linked record is not a person.
		/// </summary>
		private static Person GetPerson(GedElementFamilyMember gedFamilyMember)
		{
			Person p = null;
			var gedPerson = gedFamilyMember.XRefRecord as GedElementPerson;
			if (gedPerson != null)
			{
				p = Database.People.GetItem(gedPerson.ID);
			}
			return p;
		}

		private void GetPlaces(TagEvent tagEvent, GedElementTag gedEvent)
		{
			if (gedEvent.Children == null)
			{
				return;
			}
			for (var i = 0; i < gedEvent.Children.Count; i++)
			{
				if (gedEvent.Children[i] is GedElementLocation gedLocation)
				{
					tagEvent.AddPlace(GetPlace(gedLocation));
				}
			}
		}

		/// <summary>
		/// Values from the referenced place record go in first: ID, coordinates, parts and
		/// exhibits. The event-level element then adds its own exhibits, and its coordinates and
		/// parts overwrite the record's.
		/// </summary>
		private Place GetPlace(GedElementLocation gedElement)
		{
			var place = new Place(gedElement.ID, gedElement.EventPlaceIndex);
			if (gedElement.XRefRecord is GedElementPlace gedPlace)
			{
				// The record ID replaces the place ID only when both elements share the very same
				// Parts instance.
				if (ReferenceEquals(gedElement.Parts, gedPlace.Parts))
				{
					place.ID = gedPlace.ID;
				}
				// Zero in both coordinates counts as no position, while a point such as latitude 0
				// and longitude 5 is kept.
				if (gedPlace.Latitude != 0 || gedPlace.Longitude != 0)
				{
					place.LatLong = new GeoCoordinate(gedPlace.Latitude, gedPlace.Longitude);
				}
				if (gedPlace.Parts.Count > 0)
				{
					CopyParts(gedPlace.Parts, place.Parts);
				}

				GetExhibits(gedPlace, place);
			}

			GetExhibits(gedElement, place);
			if (gedElement.Latitude != 0 || gedElement.Longitude != 0)
			{
				place.LatLong = new GeoCoordinate(gedElement.Latitude, gedElement.Longitude);
			}

			CopyParts(gedElement.Parts, place.Parts);
			RemoveDuplicateShortPlace(place.Parts);
			return place;
		}

		private static void RemoveDuplicateShortPlace(INamedParts parts)
		{
			var full = parts["@Full"];
			if (parts["@Short"].EqualsIgnoreCase(full))
			{
				parts["@Short"] = string.Empty;
			}
		}

		/// <summary>
		/// Values that are pointers are replaced by the text of the referenced note, and a part
		/// whose note is missing is skipped. Every value goes through GetPart, so it may be cleaned
		/// or split into numbered parts.
		/// </summary>
		private void CopyParts(INamedParts source, INamedParts sink)
		{
			foreach (var kvp in source)
			{
				if (GedElement.ValueIsPointer(kvp.Value))
				{
					var noteID = GedElement.GetPointerFromValue(kvp.Value);
					var noteRecord = _gedDocument.NoteIndex.GetRecord(noteID);
					if (noteRecord != null)
					{
						GetPart(sink, kvp.Key, noteRecord.Value);
					}
				}
				else
				{
					GetPart(sink, kvp.Key, kvp.Value);
				}
			}
		}

		/// <summary>
		/// Joins the tag's own value and its NOTE text, taken from the linked record when there is
		/// one, with a line break only when both are present.
		/// </summary>
		private static string GetNote(GedElementTag gedElementTag)
		{
			var sb = StringBuilderPool.Get();
			try
			{
				sb.Append(gedElementTag.Value.ValueOrEmptyIfNull());
				var notes = gedElementTag.GetSingleChild("NOTE");
				if (notes != null)
				{
					if (sb.Length > 0)
					{
						sb.AppendLine();
					}
					if (notes.XRefRecord != null)
					{
						sb.Append(notes.XRefRecord.Value);
					}
					else
					{
						sb.Append(notes.Value);
					}
				}
				return sb.ToString();
			}
			finally
			{
				StringBuilderPool.Return(sb);
			}
		}

		/// <summary>
		/// Parts are filled in order: Note, then Text when the tag has a value, then memo parts. A
		/// later part with the same name overwrites an earlier one.
		/// </summary>
		private NamedParts GetNoteParts(GedElementTag gedElementTag, Tag tag)
		{
			var namedParts = new NamedParts();
			AddNotePart(gedElementTag, namedParts, "Note", tag);
			if (!string.IsNullOrEmpty(gedElementTag.Value))
			{
				AddTextPart(gedElementTag, namedParts);
			}
			CopyParts(gedElementTag.MemoParts, namedParts);
			return namedParts;
		}

		/// <summary>
		/// Citations attached to the note, or to the note record it points to, are added to the
		/// tag's citations.
		/// </summary>
		private void AddNotePart(GedElement gedElement, INamedParts namedParts, string notePart, Tag tag)
		{
			var noteChild = gedElement.GetSingleChild("NOTE");
			if (noteChild != null)
			{
				if (noteChild.XRefRecord != null)
				{
					GetPart(namedParts, notePart, noteChild.XRefRecord.Value);
					ConvertCitations(noteChild.XRefRecord, tag.Citations);
				}
				else
				{
					GetPart(namedParts, notePart, noteChild.Value);
					ConvertCitations(noteChild, tag.Citations);
				}
			}
		}

		private void AddTextPart(GedElement gedElement, INamedParts namedParts)
		{
			var value = gedElement.Value;
			if (GedElement.ValueIsPointer(value))
			{
				var noteRecord = _gedDocument.NoteIndex.GetRecord(gedElement);
				if (noteRecord != null)
				{
					GetPart(namedParts, "Text", noteRecord.Value);
				}
			}
			else
			{
				GetPart(namedParts, "Text", value);
			}
		}

		/// <summary>
		/// Resolves a note pointer to the note's text and returns an empty string when the note is
		/// missing. A value that is not a pointer is returned unchanged.
		/// </summary>
		private string GetNoteText(string value)
		{
			if (GedElement.ValueIsPointer(value))
			{
				var note = _gedDocument.NoteIndex.GetRecord(GedElement.GetPointerFromValue(value));
				if (note != null)
				{
					return note.Value;
				}
				return string.Empty;
			}
			return value;
		}


		private string GetTextNoOp(string value)
		{
			return value;
		}

		private string GetTextRM(string value)
		{
			return TmgStringValue.RemoveBracedText(value);
		}

		private string GetTextTMG(string value)
		{
			return TmgStringValue.RemoveBracedText(value);
		}

		/// <summary>
		/// Stores the value unchanged under the given name.
		/// </summary>
		private static void GetPartNoOp(INamedParts result, string baseName, string value)
		{
			result[baseName] = value;
		}

		private void GetPartFH(INamedParts result, string partName, string value)
		{
			result[partName] = FhPrivateNotes.Remove(value);
		}

		private void GetPartFHSplit(INamedParts result, string partName, string value)
		{
			value = FhPrivateNotes.Remove(value);
			GetPartWithSplit(result, partName, value);
		}

		private void GetPartRM(INamedParts result, string partName, string value)
		{
			result[partName] = TmgStringValue.RemoveBracedText(value);
		}

		private void GetPartRMSplit(INamedParts result, string partName, string value)
		{
			value = TmgStringValue.RemoveBracedText(value);
			GetPartWithSplit(result, partName, value);
		}

		private void GetPartTMG(INamedParts result, string partName, string value)
		{
			value = TmgStringValue.RemoveBracedText(value);
			GetPartWithSplit(result, partName, value);
		}

		/// <summary>
		/// Example: "A || B || C" stores Name = "A", Name2 = "B" and Name3 = "C", each trimmed.
		/// Numbering starts at 2 because the first piece keeps the plain name.
		/// </summary>
		private static void GetPartWithSplit(INamedParts result, string partName, string value)
		{
			if (value.IndexOf("||") < 0)
			{
				result[partName] = value;
			}
			else
			{
				var split = value.Split("||");
				result[partName] = split[0].Trim();
				for (var i = 1; i < split.Length; i++)
				{
					result[partName + (i + 1)] = split[i].Trim();
				}
			}
		}

		/// <summary>
		/// Every family gets its sort date before the list is ordered. The sort is skipped when
		/// there is one family or none.
		/// </summary>
		private static void SortFamilies(Person person)
		{
			for (var i = 0; i < person.Families.Count; i++)
			{
				var family = person.Families[i];
				family.AssignSortDate();
			}
			if (person.Families.Count > 1)
			{
				person.Families.Sort(Family.CompareSortDate);
			}
		}

		/// <summary>
		/// Only people still marked as living are analyzed.
		/// </summary>
		private static void AnalyzeNotLiving()
		{
			foreach (var person in Database.People)
			{
				if (person.Living)
				{
					person.AnalyzeNotLiving();
				}
			}
		}

		/// <summary>
		/// Pairs a name part with the capitalizer applied to it in ConvertIndiName.
		/// </summary>
		private class LcflItem
		{
			public LcflItem(string partName, LowerCaseFollowingLetter lcfl)
			{
				Lcfl = lcfl;
				PartName = partName;
			}

			public LowerCaseFollowingLetter Lcfl { get; }
			public string PartName { get; }
		}
	}
}
