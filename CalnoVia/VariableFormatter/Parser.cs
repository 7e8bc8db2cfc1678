/*
 * Turns a template string into a list of emitter items in a fixed order of stages. ParseFormat
 * calls AdjustTemplate, then Lexer, which splits the text into text runs and single-character
 * symbol tokens. AdjustTokensByContext then folds "[name]" into variable references, turns
 * newlines into NL variables, recognises HTML tags and switch expressions, and checks nesting.
 * MakeEmitterItems maps each token to an emitter and appends a shared end item, and
 * FilterNoOpItems drops NOP variables and skip blocks. The tokens and items fields carry state
 * between stages and are overwritten on each call. Virtual hooks let derived parsers change each
 * stage.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

namespace CalnoVia.VariableFormatter;

public class Parser : IParser
{
    private static readonly ILogger log = LogManager.GetLogger( MethodBase.GetCurrentMethod() );

    /// <summary>
    /// This one static instance ends every list produced by MakeEmitterItems.
    /// </summary>
    protected static readonly IEmitter endItem = new EmitEnd();

    /// <summary>
    /// Any variable whose text starts with "NOP:" is dropped by FilterNoOpItems. SkipB and SkipE
    /// also drop everything between them.
    /// </summary>
    public const string kVariableNoOp = "NOP:";
    public const string kVariableSkipBegin = "NOP:@SkipB";
    public const string kVariableSkipEnd = "NOP:@SkipE";

    protected Dictionary<string, string> htmlTags;
    public ISwitchParser SwitchVariableParser { get; set; }

    /// <summary>
    /// Classifies each symbol character for the Lexer; a character must not be added twice.
    /// </summary>
    protected Dictionary<char, TokenType> tokenTypeByChar;

    /// <summary>
    /// The stop characters for the Lexer: every mapped symbol plus the escape character.
    /// </summary>
    protected char[] tokenSymbols;

    private const char kDefaultEscapeCharacter = '\\';
    private const char kHtmlTagStartCharacter = '<';

    /// <summary>
    /// These fields are filled by SetTokenCharacter. The two-character pairs appear in
    /// unbalanced-nesting messages as text such as "&lt; &gt;".
    /// </summary>
    private char conditionalStart;
    private char conditionalEnd;
    private string conditionalStartEnd;

    private char variableStart;
    private char variableEnd;
    private string variableStartEnd;

    protected char escapeCharacter;

    protected string template;

    protected List<Token> tokens;
    protected List<IEmitter> items;

    public Parser()
    {
        // Must run before InitializeHtmlTags, which reads escapeCharacter to choose the
        // closing-tag prefix.
        SetTokenCharacters();
        SwitchVariableParser = new SwitchParser();
        InitializeHtmlTags();
    }

    [MemberNotNull( nameof( conditionalStartEnd ) )]
    [MemberNotNull( nameof( tokenSymbols ) )]
    [MemberNotNull( nameof( variableStartEnd ) )]
    protected void SetSymbolCharacters()
    {
        // Create array of single token characters to be bounded by escape
        // character.
        tokenSymbols = new char[tokenTypeByChar.Count + 1];
        // With the seven default mappings, the array holds eight slots: the seven symbols followed
        // by '\\'.
        var index = 0;
        foreach ( var pair in tokenTypeByChar )
        {
            tokenSymbols[index++] = pair.Key;
        }

        tokenSymbols[index] = escapeCharacter;
        conditionalStartEnd = $"{conditionalStart} {conditionalEnd}";
        variableStartEnd = $"{variableStart} {variableEnd}";
    }

    [MemberNotNull( nameof( tokenTypeByChar ) )]
    [MemberNotNull( nameof( tokenSymbols ) )]
    [MemberNotNull( nameof( conditionalStartEnd ) )]
    [MemberNotNull( nameof( variableStartEnd ) )]
    private void SetTokenCharacters()
    {
        // Set before SetSymbolCharacters runs, because that method appends it to tokenSymbols.
        escapeCharacter = kDefaultEscapeCharacter;

        // mapping between character and token required for Lex
        tokenTypeByChar = new Dictionary<char, TokenType>();

        SetTokenCharacter( '<', TokenType.ConditionalExprStart );
        SetTokenCharacter( '|', TokenType.ConditionalAltMarker );
        SetTokenCharacter( '>', TokenType.ConditionalExprEnd );
        SetTokenCharacter( '[', TokenType.VariableStart );
        SetTokenCharacter( ']', TokenType.VariableEnd );
        SetTokenCharacter( '\r', TokenType.NewLine );
        SetTokenCharacter( '\n', TokenType.NewLine );

        SetSymbolCharacters();
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated character. Only the start and end roles record their
    /// character; ConditionalAltMarker and NewLine do not.
    /// </summary>
    protected void SetTokenCharacter( char c, TokenType tokenType )
    {
        tokenTypeByChar.Add( c, tokenType );

        switch ( tokenType )
        {
            case TokenType.ConditionalExprStart:
                conditionalStart = c;
                break;

            case TokenType.ConditionalExprEnd:
                conditionalEnd = c;
                break;

            case TokenType.VariableStart:
                variableStart = c;
                break;

            case TokenType.VariableEnd:
                variableEnd = c;
                break;
        }
    }

    public virtual List<IEmitter> ParseFormat( string template )
    {
        // Possibly adjust the template.
        template = AdjustTemplate( template );
        this.template = template;

        tokens = new List<Token>();
        items = new List<IEmitter>();

        tokens = Lexer( template );

        // An empty template skips the token stages. MakeEmitterItems still adds the end item, so
        // the item stages always run.
        if ( tokens.Count > 0 )
        {
            AdjustTokensByContext();

            AdjustTokens();
        }

        MakeEmitterItems();

        if ( items.Count > 0 )
        {
            AdjustItems();

            FilterNoOpItems();
        }

        return items;
    }

    protected virtual string AdjustTemplate( string template )
    {
        return template;
    }

    /// <summary>
    /// Linear search that returns the first matching index at or after offset, or -1.
    /// </summary>
    protected int FindItem( int offset, FindItemFilter filter )
    {
        for ( var index = offset; index < items.Count; ++index )
        {
            if ( filter( items[index] ) )
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// Stops at the first EmitConditionalExprEnd and returns -1, so only the rest of the current
    /// expression is searched, up to any nested expression's end.
    /// </summary>
    protected int FindItemInConditional( int offset, FindItemFilter filter )
    {
        for ( var index = offset; index < items.Count; ++index )
        {
            if ( items[index] is EmitConditionalExprEnd )
            {
                return -1;
            }

            if ( filter( items[index] ) )
            {
                return index;
            }
        }

        return -1;
    }

    protected delegate bool FindItemFilter( IEmitter item );

    protected void FilterNoOpItems()
    {
        if ( items == null )
        {
            throw new InitializationException( nameof( items ) );
        }

        // Returns early when no NOP variable exists, leaving the list untouched.
        var indexOfNoOp = FindItem( 0,
                                    item => item is EmitVariable emitVar &&
                                            emitVar.VariableText.StartsWithIgnoreCase( kVariableNoOp ) );
        if ( indexOfNoOp != -1 )
        {
            // A NOP item and the end item are both present at this point, so the capacity is never
            // negative.
            var itemsOut = new List<IEmitter>( items.Count - 2 );

            var skipLevel = 0;
            for ( var index = 0; index < items.Count; ++index )
            {
                // Remove the NOP:@SkipB/@SkipE pair plus any variable that starts
                // with the NOP: variable prefix.
                string? varName = string.Empty;
                if ( items[index] is EmitVariable emitVar )
                {
                    varName = emitVar.VariableText;
                }

                // Non-variable items have an empty name, so text inside a skip block is dropped
                // too. For example, [A][NOP:@SkipB]x[B][NOP:@SkipE][C] keeps A, C and the end
                // item.
                if ( varName.EqualsIgnoreCase( kVariableSkipBegin ) )
                {
                    skipLevel++;
                }
                else if ( varName.EqualsIgnoreCase( kVariableSkipEnd ) )
                {
                    skipLevel--;
                }
                else if ( !varName.StartsWithIgnoreCase( kVariableNoOp ) && (skipLevel <= 0) )
                {
                    itemsOut.Add( items[index] );
                }
            }

            items = itemsOut;
        }
    }

    protected void AdjustTokensByContext()
    {
        if ( tokens == null )
        {
            throw new InitializationException( nameof( tokens ) );
        }

        // Ensure a stack of counters that should contain 1 counter for the implied
        // conditional branch for each open conditional expression.
        var counters = new int[16];
        // Both arrays are indexed by nesting level starting at 1, so fifteen nested conditionals
        // fit.
        var switchTokenStack = new SwitchToken[16];
        var bracketLevel = 0;
        var conditionalLevel = 0;
        var toIgnore = 0;

        for ( var index = 0; index < tokens.Count; index++ ) 
        {
            // Convert '[' text ']' to single VariableReference tokens.
            if ( tokens[index].TokenType == TokenType.VariableStart )
            {
                bracketLevel++;
                if ( tokens.Count > index + 2 
                     && tokens[index + 1].TokenType == TokenType.Text
                     && tokens[index + 2].TokenType == TokenType.VariableEnd )
                {
                    tokens[index].TokenType = TokenType.Ignore;
                    tokens[index + 1].TokenType = TokenType.VariableReference;
                    tokens[index + 2].TokenType = TokenType.Ignore;
                    toIgnore++;
                    bracketLevel--;
                }
                else
                {
                    if ( ( tokens.Count > index + 1 ) && (tokens[index + 1].TokenType == TokenType.VariableEnd) )
                    {
                        throw new ParserException( "Empty variable reference" );
                    }
                    throw new UnbalancedException( variableStartEnd );
                }
            }
            else if ( tokens[index].TokenType == TokenType.NewLine )
            {
                // The Lexer yields one NewLine token per line break, and each one becomes the
                // variable "NL".
                tokens[index].TokenType = TokenType.VariableReference;
                tokens[index].Text = "NL";
            }
        }

        if ( toIgnore > 0 )
        {
            // Packing before the second pass lets HandleHtml and HandleSwitch look at index + 1
            // and index + 2 as real neighbours.
            PackTokens( toIgnore );
            toIgnore = 0;
        }

        for ( var index = 0; index < tokens.Count; index++ )
        {
            switch ( tokens[index].TokenType )
            {
                case TokenType.ConditionalExprStart:

                    // Note: '<' is only valid as the first symbol in a conditional
                    // expression. Thus, this should only be done at the handling
                    // of the beginning part of an expression.
                    if ( conditionalStart == kHtmlTagStartCharacter && HandleHtml( index ) )
                    {
                        // A recognised tag such as "<b>" becomes plain text and does not open a
                        // conditional.
                        break;
                    }

                    // Keep track of the nesting depth of conditional expressions.
                    ++conditionalLevel;
                    // Start with one alt condition before seeing expression alt tokens.
                    counters[conditionalLevel] = 1;

                    // Allow a switch parser to extract the switch token(s) as
                    // part of this expression. Save the token for updating at
                    // the end of the expression if we are successful.
                    if ( HandleSwitch( index ) )
                    {
                        // HandleSwitch has just replaced this token with a SwitchToken. Otherwise
                        // the 'as' stores null unless the token already is one, which also clears
                        // a slot left over from an earlier sibling.
                        switchTokenStack[conditionalLevel] = (SwitchToken)tokens[index];
                    }
                    else
                    {
                        switchTokenStack[conditionalLevel] = tokens[index] as SwitchToken;
                    }

                    break;

                case TokenType.ConditionalAltMarker:
                    ++counters[conditionalLevel];
                    break;

                case TokenType.ConditionalExprEnd:
                    if ( conditionalLevel == 0 )
                    {
                        // A '>' with no open '<' throws.
                        throw new UnbalancedException( conditionalStartEnd );
                    }

                    if ( switchTokenStack[conditionalLevel] != null )
                    {
                        // Tell the Switch parser how many conditional alternatives exist.
                        // This is used when emitting expressions in order to ensure the correct
                        // number of sub-switch-statements are ignored if a sub-switch-statement is ignored
                        // during emition.
                        switchTokenStack[conditionalLevel].Alternatives = counters[conditionalLevel];
                    }

                    --conditionalLevel;
                    break;

                case TokenType.Ignore:
                    // Counts tokens marked Ignore by HandleHtml and HandleSwitch, which sit ahead
                    // of their start token and are reached later by this loop.
                    toIgnore++;
                    break;
            }
        }

        if ( conditionalLevel != 0 )
        {
            throw new UnbalancedException( conditionalStartEnd );
        }

        if ( bracketLevel != 0 )
        {
            throw new UnbalancedException( variableStartEnd );
        }

        // A count of zero makes PackTokens recount by itself.
        PackTokens( toIgnore );
    }

    protected virtual void AdjustTokens()
    {
    }

    /// <summary>
    /// Needs the sequence '&lt;', text, '&gt;' with the text in htmlTags, so "&lt;B&gt;" becomes
    /// the single text "&lt;b&gt;" and "&lt;/i&gt;" becomes "&lt;/i&gt;". Fewer than two tokens
    /// after index means it is not a tag.
    /// </summary>
    private bool HandleHtml( int index )
    {
        if ( tokens == null )
        {
            throw new InitializationException( nameof( tokens ) );
        }

        if ( index + 2 >= tokens.Count )
        {
            return false;
        }

        if ( tokens[index + 1].TokenType == TokenType.Text
                &&
                tokens[index + 2].TokenType == TokenType.ConditionalExprEnd
                &&
                htmlTags.TryGetValue( tokens[index + 1].Text, out var value ) )
        {
            tokens[index].TokenType = TokenType.Text;
            tokens[index].Text = value;
            tokens[index + 1].TokenType = TokenType.Ignore;
            tokens[index + 2].TokenType = TokenType.Ignore;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Identifies and extracts switch token from source tokens.
    /// </summary>
    /// <param name="index">Index of first token of expression being parsed.</param>
    /// <returns>
    /// True when a switch token replaced the expression start token.
    /// </returns>
    protected virtual bool HandleSwitch( int index )
    {
        // Check that there is another token that is a Text token.
        if ( index + 1 == tokens.Count )
        {
            return false;
        }

        // The first token we might care about is the next token. It must be a text token.
        var firstToken = tokens[index + 1];
        if ( firstToken.TokenType != TokenType.Text )
        {
            return false;
        }

        // There may have been escape sequences within the expression between the first token
        // and the switch match token. If so, they were broken into multipe tokens. In this
        // situation the text following the escape seqence will be it's own token. Therefor 
        // we merge subsequenct tokens. This is done to keep the logic simple where we can 
        // only send one token to the switch parser code.
        for ( var idx = 2; (index + idx < tokens.Count) && (tokens[index + idx].TokenType == TokenType.Text); idx++ )
        {
            // Consecutive text tokens split by escapes are merged into the first one, and each
            // merged token is marked Ignore.
            firstToken.Text += tokens[index + idx].Text;
            // The merge stands even if Parse fails, leaving the joined text in firstToken.
            tokens[index + idx].TokenType = TokenType.Ignore;
        }

        // Pass the text of the token following the expression start token to the Switch parser.
        // The subsequent tokens are the ones we must watch if the result is successlue.
        if ( SwitchVariableParser.Parse( tokens, index, firstToken.Text ) )
        {
            // Replace the expression start token with the switch token.
            tokens[index] = new SwitchToken( SwitchVariableParser );

            // The switch parser has left anyting after the match in the same token where the
            // match was located. We need to replace that token with the remaining expression
            // after the switch parser code has returned.
            firstToken.Text = SwitchVariableParser.AlternativeText;
            // When the switch parser consumed all the text, the leftover token is ignored so that
            // no empty text emitter is made.
            if ( string.IsNullOrEmpty( firstToken.Text ) )
            {
                firstToken.TokenType = TokenType.Ignore;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// A non-zero count only sizes the new list; zero makes the method count Ignore tokens itself.
    /// With nothing to drop, the list is kept unchanged.
    /// </summary>
    protected void PackTokens( int ignoreCount )
    {
        if ( tokens == null )
        {
            throw new InitializationException( nameof( tokens ) );
        }

        if ( ignoreCount == 0 )
        {
            for ( var index = 0; index < tokens.Count; index++ )
            {
                if ( tokens[index].TokenType == TokenType.Ignore )
                {
                    ignoreCount++;
                }
            }
        }

        if ( ignoreCount == 0 )
        {
            return;
        }

        // Remove any item tagged as ignore
        var tokensOut = new List<Token>( tokens.Count - ignoreCount );
        for ( var index = 0; index < tokens.Count; index++ )
        {
            if ( tokens[index].TokenType != TokenType.Ignore )
            {
                tokensOut.Add( tokens[index] );
            }
        }

        tokens = tokensOut;
    }

    protected string MapVariable( Dictionary<string, VariableMapInfo> variableMap,
                                  Dictionary<string, string> optionMap,
                                  char optionsDelimiter,
                                  string text )
    {
        // With ':' as the delimiter, "DATE:short" gives variable "DATE" and options "short"; the
        // variable name is trimmed before lookup.
        var (variable, options, _) = text.SplitAt( optionsDelimiter );
        if ( !variableMap.TryGetValue( variable.Trim(), out var vmi ) )
        {
            // By default an unknown variable maps to itself with its own options, so it passes
            // through unchanged.
            vmi = AdjustUnmappedVariable( text, variable, options );
            options = vmi.InputOptions;
        }

        string translation;

        if ( !string.IsNullOrEmpty( options ) )
        {
            var optionsMapped = MapOptions( optionMap, optionsDelimiter, options, vmi );
            translation = vmi.OutputText + optionsMapped;
        }
        else
        {
            translation = vmi.OutputText;
        }

        return translation;
    }

    protected virtual VariableMapInfo AdjustUnmappedVariable( string text, string inputName, string inputOptions )
    {
        return new VariableMapInfo( inputName, inputName, inputOptions, false );
    }

    protected string MapOptions( Dictionary<string, string> optionMap,
                                 char optionsDelimiter,
                                 string inputOptions,
                                 VariableMapInfo vmi )
    {
        // The whole options string is tried first and wins when found, giving ':' plus the mapped
        // value.
        if ( optionMap.TryGetValue( inputOptions, out var options ) )
        {
            return ":" + options;
        }

        var split = inputOptions.Split( optionsDelimiter );
        // Each piece is looked up as "VAR:piece", or as the bare piece for person variables. For
        // example, pieces "a" and "b" for DATE, with only "DATE:a" mapped to "x", give ":x"
        // because the default AdjustUnmappedOption drops "b".
        var varName = vmi.IsPersonVariable ? string.Empty : vmi.OptionMapVariable + ":";

        var sb = StringBuilderPool.Get();

        try
        {
            for ( var index = 0; index < split.Length; ++index )
            {
                var schemeName = varName + split[index];
                if ( !MapOption( sb, optionMap, ':', schemeName ) )
                {
                    schemeName = AdjustUnmappedOption( varName, split[index] );
                    if ( !schemeName.IsNullOrEmpty() )
                    {
                        MapOption( sb, optionMap, ':', schemeName );
                    }
                }
            }

            return sb.ToString();
        }
        finally
        {
            // The pooled builder goes back in finally, after its text has been read, even when
            // mapping throws.
            StringBuilderPool.Return( sb );
        }
    }

    private static bool MapOption( StringBuilder sb, Dictionary<string, string> optionMap, char kDelimiter,
                                   string nameAndOptionn )
    {
        // An empty mapped value counts as unmapped, so the caller falls back to
        // AdjustUnmappedOption.
        if ( optionMap.TryGetValue( nameAndOptionn, out var option ) && !string.IsNullOrEmpty( option ) )
        {
            sb.Append( kDelimiter );
            sb.Append( option );
            return true;
        }

        return false;
    }

    protected virtual string AdjustUnmappedOption( string variable, string option )
    {
        return string.Empty;
    }

    protected void MakeEmitterItems()
    {
        if ( tokens == null )
        {
            throw new InitializationException( nameof( tokens ) );
        }

        if ( items == null )
        {
            throw new InitializationException( nameof( items ) );
        }

        for ( var index = 0; index < tokens.Count; index++ )
        {
            var token = tokens[index];
            switch ( token.TokenType )
            {
                case TokenType.Ignore:
                    break;

                case TokenType.Text:
                    items.Add( new EmitText( token.Text ) );
                    break;

                case TokenType.VariableReference:
                    items.Add( new EmitVariable( token.Text ) );
                    break;

                case TokenType.FunctionCall:
                    // The default ItemFromFunctionCall returns null, so function calls add nothing
                    // unless a derived parser builds an emitter.
                    var emitter = ItemFromFunctionCall( token.Text );
                    if ( emitter != null )
                    {
                        items.Add( emitter );
                    }
                    break;

                case TokenType.ConditionalExprStart:
                    items.Add( new EmitConditionalExprStart() );
                    break;

                case TokenType.ConditionalExprEnd:
                    items.Add( new EmitConditionalExprEnd() );
                    break;

                case TokenType.ConditionalAltMarker:
                    items.Add( new EmitConditionalAlternate() );
                    break;

                case TokenType.SwitchStart:
                    // A SwitchStart token that is not a SwitchToken adds no item.
                    if ( token is SwitchToken st )
                    {
                        items.Add( new EmitSwitchStart( st ) );
                    }
                    break;

                case TokenType.VariableStart:
                    // A stray bracket is logged and kept as text prefixed with a backslash instead
                    // of failing the parse.
                    log.Error( "Unexpected variable start character '{0}' in '{1}'", variableStart, TemplateForErrorMessage() );
                    items.Add( new EmitText( $@"\{variableStart}" ) );
                    break;

                case TokenType.VariableEnd:
                    log.Error( "Unexpected variable end character '{0}' in '{1}'", variableEnd, TemplateForErrorMessage() );
                    items.Add( new EmitText( $@"\{variableEnd}" ) );
                    break;

                default:
                    // Any token type with no case here throws, naming the type and an excerpt of
                    // the template.
                    throw new ArgumentException(
                        $"Unexpected token type {token.TokenType} parsing '{TemplateForErrorMessage()}'" );
            }
        }

        items.Add( endItem );
    }

    protected virtual IEmitter? ItemFromFunctionCall( string text )
    {
        return null;
    }

    private string TemplateForErrorMessage()
    {
        if ( template == null )
        {
            return string.Empty;
        }

        // A 200-character template yields its first 120 characters plus "..."; shorter templates
        // are returned whole.
        var message = template[..Math.Min( 120, template.Length )];
        if ( template.Length > 120 )
        {
            message += "...";
        }

        return message;
    }

    protected virtual void AdjustItems()
    {
    }

    /// <summary>
    /// Lexer.
    /// </summary>
    /// <param name="text">Input text for tokénizing.</param>
    /// <returns>List of tokens</returns>
    protected virtual List<Token> Lexer( string text )
    {
        // Splits text into alternating text runs and single symbol tokens. For example, "Hi
        // <[A]|x>" gives "Hi ", '<', '[', "A", ']', '|', "x", '>'.
        var tokens = new List<Token>();

        var parser = new TextParser( text );
        var lastChar = '\0';

        parser.Reset( text );

        while ( !parser.EndOfText )
        {
            var start = parser.Position;
            while ( !parser.EndOfText )
            {
                parser.MoveTo( tokenSymbols );
                var c = parser.Peek();
                if ( c == escapeCharacter )
                {
                    var cEscaped = parser.Peek( 1 );
                    // The escape and the escaped character both stay in the text run; only the
                    // symbol role is suppressed.
                    if ( IsValidEscape( cEscaped ) )
                    {
                        // skip and ignore escaped character
                        parser.MoveAhead( 2 );
                    }
                    else
                    {
                        // skip only escape character
                        parser.MoveAhead();
                    }
                }
                else if ( lastChar == variableStart && c != variableEnd )
                {
                    // Right after '[', every symbol except ']' is read as text, so "[A|B]" gives
                    // '[', "A|B", ']'.
                    parser.MoveAhead();
                }
                else if ( c == '\r' && parser.Peek( 1 ) == '\n' )
                {
                    lastChar = c;
                    // Text before the pair ends here; the first character of a CR LF or LF CR
                    // pair is skipped, so each pair yields a single NewLine token.
                    if ( parser.Position > start )
                        AddToken( tokens, new Token( TokenType.Text, parser.Substring( start, parser.Position - start ) ) );
                    parser.MoveAhead();
                    start = parser.Position;
                    break;
                }
                else if ( c == '\n' && parser.Peek( 1 ) == '\r' )
                {
                    lastChar = c;
                    if ( parser.Position > start )
                        AddToken( tokens, new Token( TokenType.Text, parser.Substring( start, parser.Position - start ) ) );
                    parser.MoveAhead();
                    start = parser.Position;
                    break;
                }
                else
                {
                    lastChar = c;
                    break;
                }
            }

            if ( parser.Position > start )
            {
                var contents = parser.Substring( start, parser.Position - start );
                AddToken( tokens, new Token( TokenType.Text, contents ) );
            }

            if ( !parser.EndOfText )
            {
                var tokenType = tokenTypeByChar[parser.Peek()];
                AddToken( tokens, new Token( tokenType ) );
            }

            // Steps past the symbol just emitted, or past the first character of a CR LF or LF CR
            // pair.
            parser.MoveAhead();
        }

        return tokens;
    }

    protected virtual bool IsValidEscape( char charEscaped )
    {
        // By default every character may be escaped. Returning false makes the escape character
        // skip on its own and leaves the next character as a symbol.
        return true;
    }

    protected virtual void AddToken( List<Token> tokens, Token token )
    {
        tokens.Add( token );
    }

    [Conditional( "DEBUGFORMATTER" )]
    public void ShowTokens( string caption = "" )
    {
        if ( !DebugInfo.Enabled )
        {
            return;
        }

        Console.WriteLine();
        if ( caption.Length > 0 )
        {
            Console.WriteLine( caption );
        }

        foreach ( var token in tokens )
        {
            Console.WriteLine( token.ToString() );
        }
    }

    [Conditional( "DEBUGFORMATTER" )]
    public void ShowItems( string caption = "" )
    {
        if ( !DebugInfo.Enabled )
        {
            return;
        }

        var lastDepth = 0;

        Console.WriteLine();
        if ( caption.Length > 0 )
        {
            Console.WriteLine( caption );
        }

        foreach ( var item in items )
        {
            var depth = item.ChangeDepth( lastDepth );
            // Uses the smaller of the old and new depth, so items that open or close a level print
            // at the outer indent. The padding string fits ten levels.
            var indentLevel = depth > lastDepth ? lastDepth : depth;

            if ( indentLevel > 0 )
            {
                var spaces = "                     ";
                Console.Write( spaces.Substring( 0, indentLevel * 2 ) );
            }

            Console.WriteLine( item.ToString() );

            lastDepth = depth;
        }
    }

    [MemberNotNull( nameof( htmlTags ) )]
    private void InitializeHtmlTags()
    {
        // HTML/GEDCOM escape sequences
        var escapeChar = escapeCharacter == '/' ? '\\' : '/';

        htmlTags = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

        AddHtmlTag( "b", escapeChar );
        AddHtmlTag( "br" );
        AddHtmlTag( "em", escapeChar );
        AddHtmlTag( "i", escapeChar );
        AddHtmlTag( "strong", escapeChar );
        AddHtmlTag( "sub", escapeChar );
        AddHtmlTag( "sup", escapeChar );
        AddHtmlTag( "u", escapeChar );
    }

    protected void AddHtmlTag( string tagName, char closePrefixChar )
    {
        // The keys compare without case, so adding "B" after "b" throws.
        htmlTags.Add( tagName, "<" + tagName + ">" );
        htmlTags.Add( closePrefixChar + tagName, "</" + tagName + ">" );
    }

    protected void AddHtmlTag( string tagName, string value )
    {
        htmlTags.Add( tagName, value );
    }

    protected void AddHtmlTag( string tagName )
    {
        htmlTags.Add( tagName, "<" + tagName + ">" );
    }

    protected static void AddVariableMapInfo( Dictionary<string, VariableMapInfo> variableMap, VariableMapInfo vmi )
    {
        // Keyed by input variable name, so adding the same name twice throws.
        variableMap.Add( vmi.InputVariable, vmi );
    }
}
