/*
 * One substitution step that edits a StringBuilder in place and returns a bool.
 */
using System.Text;

namespace Fungus
{
public interface ISubstitutionHandler
{
	bool SubstituteStrings(StringBuilder input);
}
}
