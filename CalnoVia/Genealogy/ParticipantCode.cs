/*
 * Ushort role flags for participants; composite members combine single bits so one mask test
 * covers a whole group.
 */
using System;

namespace CalnoVia.Genealogy;


[Flags]
public enum ParticipantCode : ushort
{
	Unknown = 0,
	Father = 1,
	Mother = 2,
	UnknownGenderParent = 4,
	Parent = Father | Mother | UnknownGenderParent,
	Daughter = 8,
	Son = 16,
	Child = 32,
	Offspring = Daughter | Son | Child,
	Spouse = 64,
	/// <summary>
	/// Equals 127; Principal and Witness fall outside it.
	/// </summary>
	FamilyMember = Father | Mother | UnknownGenderParent | Daughter | Son | Child | Spouse,

	Principal = 128,
	Witness = 256,

	/// <summary>
	/// The GEDCOM family roles HUSB and WIFE.
	/// </summary>
	Husband = Father,
	Wife = Mother,
}
