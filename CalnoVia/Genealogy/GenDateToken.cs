namespace CalnoVia.Genealogy {

	/// <summary>
	/// Token description class used by parser.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{TokenType}, {Value}")]
	public sealed class GenDateToken {
		private string value;
		private GenDateTokenType tokenType;
		private int index;
		private short number;
		private GedDateTerm dateTerm;

		/// <summary>
		/// Token description constructor.
		/// </summary>
		/// <param name="index">Index in string where token found.</param>
		public GenDateToken(int index) {
			TokenType = GenDateTokenType.NotSet;
			Index = index;
			value = string.Empty;
		}

		/// <summary>
		/// The token type.
		/// </summary>
		public GenDateTokenType TokenType {
			[System.Diagnostics.DebuggerStepThrough] get { return tokenType; }
			set { tokenType = value; }
		}

		/// <summary>
		/// The value of the token.
		/// </summary>
		public string Value {
			[System.Diagnostics.DebuggerStepThrough] get { return value; }
		}

		/// <summary>
		/// The index in the string where the token was found.
		/// </summary>
		public int Index {
			[System.Diagnostics.DebuggerStepThrough] get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// An isolated number value changes meaning depending on whether
		/// it represents a day, a month, or a year.
		/// </summary>
		public short Number {
			[System.Diagnostics.DebuggerStepThrough] get { return number; }
			private set { number = value; }
		}

		/// <summary>
		/// Date term field.
		/// </summary>
		public GedDateTerm? DateTerm {
			[System.Diagnostics.DebuggerStepThrough] get { return dateTerm;  }
			[param: System.Diagnostics.CodeAnalysis.AllowNull]
			set { dateTerm = value;  }
		}


		/// <summary>
		/// Sets the token fields all at once.
		/// </summary>
		/// <param name="tokenType">Token type.</param>
		/// <param name="value">Token value.</param>
		/// <param name="dateTerm">Date term (optional).</param>
		public void SetToken(GenDateTokenType tokenType, string value, GedDateTerm? dateTerm) {
			this.TokenType = tokenType;
			this.value = value;
			this.DateTerm = dateTerm;
			// Only numeric token types carry a number; all other types get -1, so a number of -1
			// means "not numeric".
			if (tokenType == GenDateTokenType.Number || tokenType == GenDateTokenType.OldStyleYear) {
				Number = StringToInteger(value);
			} else {
				Number = -1;
			}
		}

		private static short StringToInteger(string value) {
			int num = 0;
			switch (value.Length) {
				case 0:
					// An empty value yields 0, not -1.
					return 0;
				case 1:
					// The mask 0xf keeps the low four bits, which turns an ASCII digit into its
					// value ('7' gives 7); characters other than digits are not checked and give
					// meaningless values.
					return (short)(value[0] & 0xf);
				case 2:
					// Two-digit fast path: "31" gives 3 * 10 + 1 = 31.
					num = (value[0] & 0xf) * 10 + (value[1] & 0xf);
					return (short)num;
				default:
					for (int i = 0; i < value.Length; i++) {
						// Leading zeros leave num at 0, so "0042" gives 42.
						if (num > 0) num *= 10;
						num = num + (value[i] & 0xf);
					}
					// Values above 32767 wrap around when cast to short, because no check is made.
					return (short)num;
			}
		}	 //	StringToInteger()

	}	 // GenDateToken

}	 //	namespace CalnoVia.Genealogy
