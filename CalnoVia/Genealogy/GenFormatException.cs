using System;

namespace CalnoVia.Genealogy {

	/// <summary>
	/// Exception thrown when there is a formatting problem.
	/// </summary>
	public class GenFormatException : Exception {

		/// <inheritdoc cref="Exception.Exception()"/>
		public GenFormatException() : base() { }

		/// <inheritdoc cref="Exception.Exception(string?)"/>
		public GenFormatException(string message) : base(message) { }

		/// <inheritdoc cref="Exception.Exception(string?, Exception?)"/>
		public GenFormatException(string message, Exception inner) : base(message, inner) { }
	}

}	 //	namespace CalnoVia.Genealogy
