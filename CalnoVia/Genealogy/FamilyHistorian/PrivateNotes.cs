/*
 * Deletes each span from "[[" to the nearest run of two or more "]" on the same line; strings
 * without "[[" are returned unchanged.
 */
using CalnoVia.Html;
using System;
using System.Text.RegularExpressions;

namespace CalnoVia.Genealogy.FamilyHistorian {
  class PrivateNotes {

    private Regex _re;

    public PrivateNotes() {

      _re = new Regex("(\\[\\[.*?\\]{2,})");

      } //End constructor

    public string Remove(string s) {

      if (s.IndexOf("[[") == -1) { return s; }

      return _re.Replace(s, "");

      } //End method

    } //End class

  } //End namespace
