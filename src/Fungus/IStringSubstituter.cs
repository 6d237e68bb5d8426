/*
 * Substitutes strings in a string or a StringBuilder, with a shared builder and cacheable
 * handlers.
 */
using System.Text;
using UnityEngine;

namespace Fungus
{
public interface IStringSubstituter
{
	StringBuilder _StringBuilder { get; }

	void CacheSubstitutionHandlers();
	string SubstituteStrings(string input);
	bool SubstituteStrings(StringBuilder input);
}
}
