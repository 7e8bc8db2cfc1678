/*
 * Turns free-form genealogy date text into a GenDateRange in three passes. A lexer splits the text
 * into at most sixteen tokens, then a conversion pass maps each token to a date term. A context
 * pass then lets those terms write into the range's first or second date. The token array and its
 * count are instance state reused on every Parse call, so one parser must not work on two texts at
 * once.
 */
using System;
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

public sealed class GenDateParser {
   const char   kCalendar1 = '@';
   const char   kCalendar2 = '#';
   const char   kParenOpen = '(';
   const char   kPeriod    = '.';
   const char   kSlash     = '/';
   const string kSlashString = "/";
   /// <summary>
   /// Token capacity; once fifteen tokens exist, the lexer puts any remaining text into one final
   /// catch-all token, so the array is never overrun.
   /// </summary>
   const int    kMaxTokens   = 16;

   int                         _nTokens;
   readonly GedDateTerms       _dateTerms;
   readonly TextParser         _tp;
   /// <summary>
   /// Allocated once and overwritten through SetToken on each parse; only the first _nTokens
   /// entries belong to the current text.
   /// </summary>
   readonly GenDateToken[]     _tokens    = new GenDateToken[kMaxTokens];

   public GenDateParser ( ) {
      _dateTerms = new GedDateTerms( );
      _tp        = new TextParser( );

      for ( var a = 0; a < kMaxTokens; a++ )
         _tokens[a] = new GenDateToken( a );
      }

   /// <summary>
   /// The finally block stores the original text on any range left irregular, even when parsing
   /// throws, so input that could not be understood is kept.
   /// </summary>
   public void Parse ( GenDateRange dateRange, string dateText ) {
      try {
         Parser( dateRange, dateText );
         }
      finally {
         if ( !dateRange.IsRegular )
            dateRange.Text = dateText;
         }
      }

   void Parser ( GenDateRange dateRange, string dateText ) {
      // A lone Y or y returns before tokenizing and leaves the range unchanged.
      if ( dateText.Length == 1 ) {
         if ( dateText[0] is 'Y' or 'y' )
            return;
         }

      Lexer( dateText );
      ConvertTokenTypes( );
      AdjustTokensByContext( dateRange );
      }

   /// <summary>
   /// Scans runs of letters (periods allowed after the first letter) or runs of digits; any other
   /// character becomes a one-character token, which the special cases below may extend.
   /// </summary>
   int Lexer ( string dateText ) {
      _nTokens = 0;                                                           // Reset token count

      _tp.Reset( dateText );                                                  // Set text parser

      while ( !_tp.EndOfText ) {                                              // All done yet?
         _tp.MovePastWhitespace( );                                           // Get next token

         string value;                                                        // Get token value
         var    start = _tp.Position;
         if ( !_tp.EndOfText ) {
            if ( char.IsAsciiLetter( _tp.Peek( ) ) ) {
               while ( char.IsAsciiLetter( _tp.Peek( ) ) || _tp.Peek( ) == kPeriod )
                  _tp.MoveAhead( );
               }
            else {
               while ( char.IsAsciiDigit( _tp.Peek( ) ) )
                  _tp.MoveAhead( );
               }
            }

         // Without this step a character that is neither a letter nor a digit would consume
         // nothing, and the loop would never advance.
         if ( !_tp.EndOfText && _tp.Position == start )
            _tp.MoveAhead( );

         if ( _tp.Position > start ) {                                     // Non-null token scanned
            // A slash followed by a digit, as in "/51", takes everything up to whitespace; all
            // digits give an old-style year "51", otherwise the slash is put back into a text
            // token.
            if ( _tp.CharAt( start ) == kSlash && char.IsAsciiDigit( _tp.CharAt( start + 1 ) ) ) {
               _tp.MoveToWhitespace( );                                    // Move to end of token
               value = _tp.Substring( start + 1, _tp.Position - ( start + 1 ) );

               if ( value.IsAllDigits( ) )
                  _tokens[_nTokens++]
                   .SetToken( GenDateTokenType.OldStyleYear, value, GenDate.genDateTermYearOldStyle );
               else
                  _tokens[_nTokens++].SetToken( GenDateTokenType.Text, kSlashString + value, GenDate.genDateTermText );
               }
            else if ( _tp.CharAt( start ) == kParenOpen ) {               // Check for parenthesized phrase
               // An opening parenthesis makes the whole rest of the text one phrase token.
               _tp.MoveToEnd( );                                          // Take rest of text
               value = _tp.Substring( start, _tp.Position - start );

               _tokens[_nTokens++].SetToken( GenDateTokenType.Text, value, GenDate.genDateTermTextPhrase );
               }

            else if ( _tp.CharAt( start )     == kCalendar1 &&       // Check for calendar token
                      _tp.CharAt( start + 1 ) == kCalendar2 ) {
               // Skips the '#' and then reads through the closing '@', so "@#DJULIAN@" becomes a
               // single token; without a closing '@' the token runs to wherever MoveTo stops.
               _tp.MoveAhead( );
               _tp.MoveTo( kCalendar1 );
               if ( _tp.Peek( ) == kCalendar1 )
                  _tp.MoveAhead( );

               value = _tp.Substring( start, _tp.Position - start );
               _tokens[_nTokens++].SetToken( GenDateTokenType.Text, value, GenDate.genDateTermText );
               }

            else {               // All other tokens
               var end = _tp.Position;
               // Trailing periods are trimmed while at least one character remains, so "Jan."
               // yields "Jan" and "." stays ".".
               for ( ; _tp.CharAt( end - 1 ) == kPeriod && end > start + 1; end-- ) { }
               value = _tp.Substring( start, end - start );

               if ( value.IsAllDigits( ) )
                  _tokens[_nTokens++].SetToken( GenDateTokenType.Number, value, GenDate.genDateTermNumber );
               else
                  _tokens[_nTokens++].SetToken( GenDateTokenType.Text, value, GenDate.genDateTermText );
               }

            // At fifteen tokens with text left, the rest becomes a sixteenth text token; that
            // consumes the text and ends the loop.
            if ( _nTokens == ( kMaxTokens - 1 ) && !_tp.EndOfText ) { // See if too many tokens
               start = _tp.Position;
               _tp.MoveToEnd( );
               value = _tp.Substring( start, _tp.Position - start );
               _tokens[_nTokens++].SetToken( GenDateTokenType.Text, value, GenDate.genDateTermText );
               }
            }
         }

      return _nTokens;
      }

   /// <summary>
   /// Text tokens found in the term table take that term, and unknown text keeps the generic text
   /// term that SetToken gave it.
   /// </summary>
   void ConvertTokenTypes ( ) {
      for ( var a = 0; a < _nTokens; a++ ) {
         GedDateTerm term;                                        // Convert token types to date terms
         if ( _tokens[a].TokenType == GenDateTokenType.Text ) {
            term = _dateTerms.Find( _tokens[a].Value );
            if (term != null)
               _tokens[a].DateTerm = term;
            }
         else if ( _tokens[a].TokenType == GenDateTokenType.Number && _tokens[a].Number > 31 ) {
            term = GenDate.genDateTermYear;
            _tokens[a].DateTerm = term;
            }

         // A from-to separator in first position has no start date before it, so "TO 1900" is read
         // as an until-only bound.
         if ( a              == 0 &&             // See if we need to change "to" term to "until" term
              _tokens[0].DateTerm.TermType == GenDateTermType.DateRangeSeparator &&
              _tokens[0].DateTerm.RangeType == GenDateRangeType.FromTo ) {
            term = GenDate.genDateTermToOnly;
            _tokens[a].DateTerm = term;
            }
         }
      }

   void AdjustTokensByContext ( GenDateRange dateRange ) {
      // Tokens before the first range separator fill Date1, and the separator plus everything
      // after it fill Date2; for five tokens with the separator at index 3, indexes 0–2 and 3–4.
      var splitPoint = FindSplitPoint( );

      if ( _nTokens > 0 )
         AdjustTokenSet( 0,           splitPoint - 1, dateRange, dateRange.Date1 );

      if ( splitPoint < _nTokens )
         AdjustTokenSet( splitPoint, _nTokens - 1,    dateRange, dateRange.Date2 );
      }

   /// <summary>
   /// All terms first react to their neighbours within start..end, because a term may change other
   /// tokens; only after that does each term write into the date.
   /// </summary>
   void AdjustTokenSet ( int           start,
                         int           end,
                         GenDateRange  dateRange,
                         GenDate       gedDate ) {
      // First adjust tokens according to context
      for ( var a = start; a <= end; a++ )
         _tokens[a].DateTerm.RespondToContext( _tokens, start, end, a );

      // Now adjust tokens
      for ( var a = start; a <= end; a++ ) {
         _tokens[a].DateTerm.AdjustDate( dateRange, gedDate, _tokens[a] );
         // Stops at the first token that marks the range irregular, leaving later tokens
         // unapplied.
         if ( !dateRange.IsRegular )
            break;
         }
      }

   /// <summary>
   /// Returns the index of the first range separator, or _nTokens when there is none, so Date2 is
   /// then skipped.
   /// </summary>
   int FindSplitPoint ( ) {
      for ( var a = 0; a < _nTokens; a++ )
         if ( _tokens[a].DateTerm.TermType == GenDateTermType.DateRangeSeparator )
            return a;

      return _nTokens;
      }

   /// <summary>
   /// Calls are compiled out unless the DEBUGDATE symbol is defined.
   /// </summary>
   [Conditional("DEBUGDATE")]
   public void ShowTokens ( ) {
      var builder = StringBuilderPool.Get();
      try {
         builder.AppendLine();

         for (var a = 0; a < _nTokens; a++) {
            var token = _tokens[a];
            builder.Append($" T{a:00}='{token.Value}' {token.TokenType.ToString()},{token.DateTerm}")
                   .AppendLine();
         }

         Console.WriteLine(builder.ToString());
      }
      finally {
         // Returning in finally puts the builder back into the pool even if writing to the console
         // fails.
         StringBuilderPool.Return(builder);
      }
   }
}
