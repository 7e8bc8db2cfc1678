/*
 * Formats a lifespan from optional birth and death events as "(b. date, d. date)". The string
 * overload rents a pooled StringBuilder, copies out the text and then returns the builder to the
 * pool.
 */
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	public sealed class StandardLifespanFormat : ILifespanFormatter
	{
		public string Format(TagEvent birth, TagEvent death)
		{
			StringBuilder sb = StringBuilderPool.Get();
			
			try
			{
				return Format(sb, birth, death).ToString();
			}
			finally
			{
				StringBuilderPool.Return(sb);
			}
		}
		
		public StringBuilder Format(StringBuilder sb, TagEvent birth, TagEvent death)
		{
			// The dates go into a second pooled buffer first, so the parentheses are written only
			// when some text was produced.
			StringBuilder temp = StringBuilderPool.Get();
			
			try
			{
				Emit emit = new Emit(temp);
				
				if (birth != null)
				{
					emit.Append("", "b. ", birth.Date.Format(), "");
				}
				
				if (death != null)
				{
					emit.Append(", ", "d. ", death.Date.Format(), "");
				}
				
				// With both events null, temp stays empty and sb comes back unchanged.
				if (temp.Length > 0)
				{
					sb.Append('(').Append(temp).Append(')');
				}
				
				return sb;
			}
			finally
			{
				StringBuilderPool.Return(temp);
			}
		}
	}
}
