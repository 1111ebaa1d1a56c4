/*
 * Immutable name and value pair whose four constructors limit Value to a string, a long, a double
 * or a sequence of dictionaries, kept as object.
 */
using System.Collections.Generic;

namespace CaltaNia.Models
{
	public class Parameter
	{
		public string Name { get; }

		public object Value { get; }

		public Parameter(string name, string value)
		{
			Name = name;
			Value = value;
		}

		/// <summary>
		/// An int argument selects this overload over the double one, so Value then holds a boxed
		/// long.
		/// </summary>
		public Parameter(string name, long value)
		{
			Name = name;
			Value = value;
		}

		public Parameter(string name, double value)
		{
			Name = name;
			Value = value;
		}

		public Parameter(string name, IEnumerable<IDictionary<string, object>> value)
		{
			Name = name;
			Value = value;
		}
	}
}
